/*
 * On enable, switches a tk2d sprite to the variant for the system language: _ko for Korean, _es
 * for Spanish and _en for anything else.
 */
using UnityEngine;

public class LocalizeObj : MonoBehaviour {
	void OnEnable () {
		tk2dSprite tks = GetComponent<tk2dSprite>();
		if(tks != null) {
			string name = tks.CurrentSprite.name;
			SystemLanguage sl = Application.systemLanguage;
			if(sl == SystemLanguage.Korean) {
				if(name.LastIndexOf("_ko") < 0) {
					// Replaces the last three characters, so "title_en" becomes "title_ko"; a name
					// shorter than three characters throws.
					name = name.Substring(0, name.Length-3) + "_ko";
					tks.SetSprite(name);
				}
			}
			else if(sl == SystemLanguage.Spanish) {
				if(name.LastIndexOf("_es") < 0) {
					name = name.Substring(0, name.Length-3) + "_es";
					tks.SetSprite(name);
				}
			}
			else {
				if(name.LastIndexOf("_en") < 0) {
					name = name.Substring(0, name.Length-3) + "_en";
					tks.SetSprite(name);
				}
			}
		}
	}
}
