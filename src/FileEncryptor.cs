using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts and decrypts with TripleDES, keyed by the MD5 hash of _securityKey. Every path must
/// derive the key and set mode and padding the same way, or data written by one cannot be read by
/// another.
/// </summary>
public class FileEncryptor {
    private const string _securityKey = "YOUR_FILE_ENCRYPTION_KEY";

    public static byte[] EncryptPlainTextToBytes(string PlainText) {
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(PlainText);

        //returns the hashed version of the securityKey
        MD5CryptoServiceProvider objMD5CryptoService = new MD5CryptoServiceProvider();
        // MD5 yields 16 bytes, which TripleDES accepts as a two-part key.
        byte[] securityKeyArray = objMD5CryptoService.ComputeHash(UTF8Encoding.UTF8.GetBytes(_securityKey));

        //release any resource held by the MD5CryptoServiceProvider
        objMD5CryptoService.Clear();

        var objTrippleDESCryptoService = new TripleDESCryptoServiceProvider();
        //set the secret key for the tripleDES algorithm
        objTrippleDESCryptoService.Key = securityKeyArray;
        //mode of operation. there are other 4 modes.
        //We choose ECB(Electronic code Book)
        objTrippleDESCryptoService.Mode = CipherMode.ECB;
        //padding mode(if any extra byte added)
        objTrippleDESCryptoService.Padding = PaddingMode.PKCS7;

        ICryptoTransform objCrytpoTransform = objTrippleDESCryptoService.CreateEncryptor();

        //transform the specified region of bytes array to resultArray
        byte[] Results = objCrytpoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        //Release resources held by TripleDes Encryptor
        objTrippleDESCryptoService.Clear();

        //Return the encrypted data
        return Results;
    }

    /// <summary>
    /// Base64 only, with no encryption here: 24 bytes give 32 characters.
    /// </summary>
    public static String EncryptBytesToCipherText(byte[] resultArray) {
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string EncryptPlainTextToCipherText(string PlainText) {
        byte[] Results = EncryptPlainTextToBytes(PlainText);
        return Convert.ToBase64String(Results, 0, Results.Length);
    }

    /// <summary>
    /// Throws CryptographicException when the key differs or the padding is invalid, for example on
    /// bytes not produced by EncryptPlainTextToBytes.
    /// </summary>
    public static string DecryptCipherBytesToPlainText(byte[] toEncryptArray) {
        //returns the hashed version of the securityKey
        MD5CryptoServiceProvider objMD5CryptoService = new MD5CryptoServiceProvider();
        byte[] securityKeyArray = objMD5CryptoService.ComputeHash(UTF8Encoding.UTF8.GetBytes(_securityKey));

        //release any resource held by the MD5CryptoServiceProvider
        objMD5CryptoService.Clear();

        var objTrippleDESCryptoService = new TripleDESCryptoServiceProvider();
        //set the secret key for the tripleDES algorithm
        objTrippleDESCryptoService.Key = securityKeyArray;
        //mode of operation. there are other 4 modes. 
        //We choose ECB(Electronic code Book)
        objTrippleDESCryptoService.Mode = CipherMode.ECB;
        //padding mode(if any extra byte added)
        objTrippleDESCryptoService.Padding = PaddingMode.PKCS7;

        ICryptoTransform objCrytpoTransform = objTrippleDESCryptoService.CreateDecryptor();
        //transform the specified region of bytes array to resultArray
        byte[] resultArray = objCrytpoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        //Release resources held by TripleDes Encryptor                
        objTrippleDESCryptoService.Clear();

        //Return the decrypted data as a plain text string
        return UTF8Encoding.UTF8.GetString(resultArray);
    }

    public static string DecryptCipherTextToPlainText(string CipherText) {
        // Throws FormatException if CipherText is not valid Base64.
        byte[] toEncryptArray = Convert.FromBase64String(CipherText);

        //returns the hashed version of the securityKey
        MD5CryptoServiceProvider objMD5CryptoService = new MD5CryptoServiceProvider();
        byte[] securityKeyArray = objMD5CryptoService.ComputeHash(UTF8Encoding.UTF8.GetBytes(_securityKey));

        //release any resource held by the MD5CryptoServiceProvider
        objMD5CryptoService.Clear();

        var objTrippleDESCryptoService = new TripleDESCryptoServiceProvider();
        //set the secret key for the tripleDES algorithm
        objTrippleDESCryptoService.Key = securityKeyArray;
        //mode of operation. there are other 4 modes. 
        //We choose ECB(Electronic code Book)
        objTrippleDESCryptoService.Mode = CipherMode.ECB;
        //padding mode(if any extra byte added)
        objTrippleDESCryptoService.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = objTrippleDESCryptoService.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        objTrippleDESCryptoService.Clear();

        return UTF8Encoding.UTF8.GetString(resultArray);
    }

    public static void Write(string path, string data) {
        // The suffix is added only when it appears nowhere in path, so a path that already
        // contains it anywhere is used unchanged. Read applies the same rule, so both resolve to
        // the same file.
        if (!path.Contains(".talsarel.me")) {
            path += ".talsarel.me";
        }

        File.WriteAllBytes(path, EncryptPlainTextToBytes(data));
    }

    public static string Read(string path) {
        if (!path.Contains(".talsarel.me")) {
            path += ".talsarel.me";
        }

        // Throws if the file does not exist; nothing here turns that into an empty result.
        byte[] resultArray = File.ReadAllBytes(path);

        if (resultArray != null) {
            return DecryptCipherBytesToPlainText(resultArray);
        }

        return string.Empty;
    }
}
