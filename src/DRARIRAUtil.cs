using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Shared helpers: hashes and the save files' encryption, files in persistentDataPath, the one
/// random source, rectangle tests, resources and the phone.
/// </summary>
public class DRARIRAUtil
{
    private static System.Random mRand = new System.Random();

    //  해시
    public static string MD5Hash(string _str)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(_str));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; ++i)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    public static bool CheckHash(string _a, string _b)
    {
        return _a == _b;
    }

    //  암호화 (AES-128-CBC, PKCS7)
    public static byte[] EncryptData(string _data, byte[] _key, byte[] _iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            return aes.EncryptCbc(Encoding.UTF8.GetBytes(_data), _iv, PaddingMode.PKCS7);
        }
    }

    public static string DecryptData(byte[] _data, byte[] _key, byte[] _iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(_data, _iv, PaddingMode.PKCS7));
        }
    }

    //  파일
    private static string GetPath(string _name)
    {
        return Path.Combine(Application.persistentDataPath, _name);
    }

    public static void FileWrite(string _name, byte[] _data)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(GetPath(_name), _data);
    }

    public static byte[] FileRead(string _name)
    {
        return File.ReadAllBytes(GetPath(_name));
    }

    public static bool IsExistFile(string _name)
    {
        return File.Exists(GetPath(_name));
    }

    /// <summary>
    /// The number, or 0 where the text is not one.
    /// </summary>
    public static int ToInt(string _str)
    {
        int v = 0;
        int.TryParse(_str, out v);
        return v;
    }

    //  랜덤
    public static void RandSeed(int _seed)
    {
        mRand = new System.Random(_seed);
    }

    public static float GetRand(float _min, float _max)
    {
        return _min + (float)mRand.NextDouble() * (_max - _min);
    }

    /// <summary>
    /// Both ends are included: GetRand(1, 100) is any of 1 to 100.
    /// </summary>
    public static int GetRand(int _min, int _max)
    {
        return mRand.Next(_min, _max + 1);
    }

    //  영역
    public static bool IsInRect(float _px, float _py, float _x, float _y, float _w, float _h)
    {
        return _px >= _x && _px <= _x + _w && _py >= _y && _py <= _y + _h;
    }

    public static bool IsInRect(float _x1, float _y1, float _w1, float _h1, float _x2, float _y2, float _w2, float _h2)
    {
        return _x1 < _x2 + _w2 && _x2 < _x1 + _w1 && _y1 < _y2 + _h2 && _y2 < _y1 + _h1;
    }

    public static Vector2 GetLookAt(Vector2 _from, Vector2 _to)
    {
        Vector2 dir = _to - _from;
        dir.Normalize();
        return dir;
    }

    //  기타
    public static Object LoadRes(string _path)
    {
        return Resources.Load(_path);
    }

    public static void Vib()
    {
        Handheld.Vibrate();
    }

    public static void OpenURL(string _url)
    {
        Application.OpenURL(_url);
    }
}
