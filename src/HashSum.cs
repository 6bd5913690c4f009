using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 of a text as 32 lowercase hex characters; it names every project folder.
/// </summary>
public static class HashSum
{
    public static string Md5Sum(string text)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
