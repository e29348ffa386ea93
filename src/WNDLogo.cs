/*
 * Hides both logo objects, then after a short delay shows one logo for three seconds and loads the
 * TheMaze scene.
 */
using UnityEngine;
using System.Collections;

public class WNDLogo : MonoBehaviour
{
    [SerializeField] private GameObject mLogoNimble;
    [SerializeField] private GameObject mLogoAldaTo;

	private void Awake()
	{
		mLogoNimble.SetActive(false);
		mLogoAldaTo.SetActive(false);
	}

	private IEnumerator Start()
	{
        // Only the AldaTo logo is shown; mLogoNimble stays hidden.
        yield return new WaitForSeconds(0.1f);
		mLogoAldaTo.SetActive(true);
		yield return new WaitForSeconds(3f);
		Application.LoadLevel("TheMaze");
	}
}
