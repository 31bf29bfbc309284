/*
 * Implements both ends of the Play licensing Binder interface in managed code. LicensingService
 * sends a one-way checkLicense call carrying a nonce, a package name and a listener binder to a
 * remote binder. LicenseResultListener receives the verifyLicense callback by decoding the Parcel
 * in onTransact. It then checks the response with AppKey.Verify, an RSA signature check with SHA1
 * over the UTF-8 bytes of the signed data, and raises onVerifyLicense.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using MiniJSON;
public class LicenseResultListener : android.os.Binder
{
    private const string DESCRIPTOR = "com.android.vending.licensing.ILicenseResultListener";
    private const int TRANSACTION_verifyLicense = 1;

    public event Action onVerifyLicense;

    int hashCode()
    {
        return GetHashCode();
    }

    /// <summary>
    /// Code 1 reads the arguments in the order the sender wrote them (int, string, string) after
    /// enforceInterface checks the descriptor token. Any other code falls through to the base
    /// Binder.
    /// </summary>
    protected override bool onTransact(int code, android.os.Parcel data, android.os.Parcel reply, int flags)
    {
        switch (code)
        {
            case 1598968902: // INTERFACE_TRANSACTION
                {
                    reply.writeString(DESCRIPTOR);
                    return true;
                }
            case TRANSACTION_verifyLicense:
                {
                    data.enforceInterface(DESCRIPTOR);
                    int _arg0;
                    _arg0 = data.readInt();
                    string _arg1;
                    _arg1 = data.readString();
                    string _arg2;
                    _arg2 = data.readString();
                    verifyLicense(_arg0, _arg1, _arg2);
                    return true;
                }
            default:
                return base.onTransact(code, data, reply, flags);
        }
    }
    /// <summary>
    /// Returns without any checking when nobody subscribes. A negative response code, or empty data
    /// or signature, skips signature verification and raises the event straight away.
    /// </summary>
    internal void verifyLicense(int responseCode, String signedData, String signature)
    {
        Debug.Log("### verifyLicense\nresponseCode:" + responseCode + "\nsignedData: " + signedData + "\nsignature: " + signature);

        if (onVerifyLicense == null)
            return;

        if (responseCode < 0 || string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature))
        {
            onVerifyLicense();
            return;
        }

        // Did this per recommendation: http://developer.android.com/google/play/licensing/index.html Under "verifyLicense"
        bool signatureValid = AppKey.Verify(signedData, signature);

        Debug.Log("### verifyLicense result: " + signatureValid);

        if (onVerifyLicense != null)
            onVerifyLicense();
    }
}

public class LicensingService
{
    public const string DESCRIPTOR = "com.android.vending.licensing.ILicensingService";
    public const string PACKAGE = "com.android.vending";
    private const int TRANSACTION_checkLicense = 1;

    private android.os.IBinder mRemote;

    public LicensingService(android.os.IBinder remote)
    {
        mRemote = remote;
    }

    /// <summary>
    /// The interface token is written first, as the receiving side's enforceInterface expects. The
    /// call is one-way with no reply parcel, so the result arrives only later through the listener.
    /// The parcel is recycled even if transact throws.
    /// </summary>
    public void checkLicense(long nonce, String packageName, LicenseResultListener listener)
    {
        android.os.Parcel _data = android.os.Parcel.obtain();
        try
        {
            _data.writeInterfaceToken(DESCRIPTOR);
            _data.writeLong(nonce);
            _data.writeString(packageName);
            _data.writeStrongBinder(listener);
            mRemote.transact(TRANSACTION_checkLicense, _data, null, 1 /* FLAG_ONEWAY */);
        }
        finally
        {
            _data.recycle();
        }
    }
}

internal static class AppKey
{
    // Licensing public key modulus (placeholder)
    private static byte[] n = new byte[] { 0x00 };
    private static byte[] e = new byte[] { 1, 0, 1 };

    /// <summary>
    /// Null or empty inputs return false before any cryptographic work. The signature is
    /// Base64-decoded, so malformed Base64 throws FormatException.
    /// </summary>
    public static bool Verify(string signedData, string signature)
    {
        if (signedData == null || signedData.Length == 0 || signature == null || signature.Length == 0)
            return false;

        byte check = 0;
        foreach (byte b in n)
            check ^= b;

        RSAParameters publicKey = new RSAParameters();
        publicKey.Modulus = n;
        publicKey.Exponent = e;
        byte[] signedDataBytes = Encoding.UTF8.GetBytes(signedData);
        byte[] signedDataBytes2 = Convert.FromBase64String(signature);

        // verify signature
        RSACryptoServiceProvider verifier = new RSACryptoServiceProvider();
        verifier.ImportParameters(publicKey);
        SHA1Managed sha = new SHA1Managed();
        return verifier.VerifyData(signedDataBytes, sha, signedDataBytes2) && check == 2;
    }
}
