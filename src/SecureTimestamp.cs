/*
 * Stores creation timestamps with a lifetime, keyed by a random serial. Create fills SecureData,
 * turns it into JSON, XORs that text with SimpleEncryption, and saves it through Storage under
 * "SecureTimeStamp.{serial}". GetExpiredAt loads the record back the same way in reverse and adds
 * the lifetime to the creation time.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;

public sealed class SecureTimestamp
{
    [System.Serializable]
    public class SecureData
    {
        public UInt64 Serial;
        public long Created;
        public double LifetimeInMiniutes;
    }

    private SecureData innerData;

    /// <summary>
    /// The private constructor means instances come only from Create or Load.
    /// </summary>
    private SecureTimestamp()
    {
    }

    private static readonly string kStorageKeyFormat = "SecureTimeStamp.{0}";

    private static readonly string kPrivateKey = "YOUR_PRIVATE_KEY";

    public static UInt64 Create(DateTime now, double lifetimeInMiniutes)
    {
        SecureData data = new SecureData();
        data.Serial = HashUtil.GetSerial();
        // ToBinary keeps the DateTime kind, so FromBinary in CreatedAt rebuilds the same instant.
        data.Created = now.ToBinary();
        data.LifetimeInMiniutes = lifetimeInMiniutes;

        SecureTimestamp timestamp = new SecureTimestamp() { innerData = data };

        Save(timestamp);

        // Callers keep this serial, the only handle for GetExpiredAt and Destroy.
        return timestamp.Serial;
    }

    public static void Destroy(UInt64 serial)
    {
        Storage.Remove(string.Format(kStorageKeyFormat, serial));
    }

    public static DateTime GetExpiredAt(UInt64 serial)
    {
        // The serial must have been created and not destroyed, because Load returns null when its
        // key is missing.
        SecureTimestamp data = Load(serial);
        return data.ExpireAt;
    }

    private static void Save(SecureTimestamp target)
    {
        string json = JsonUtility.ToJson(target.innerData);
        Storage.Save(string.Format(kStorageKeyFormat, target.Serial), SimpleEncryption.XOR(json));
    }

    private static SecureTimestamp Load(UInt64 serial)
    {
        if (Storage.Exist(string.Format(kStorageKeyFormat, serial)))
        {
            string encrypted = Storage.Load(string.Format(kStorageKeyFormat, serial)) as string;
            SecureData data = JsonUtility.FromJson<SecureData>(SimpleEncryption.XOR(encrypted));
            return new SecureTimestamp() { innerData = data };
        }

        return null;
    }

    public UInt64 Serial
    {
        get { return this.innerData.Serial; }
    }

    public DateTime CreatedAt
    {
        get { return DateTime.FromBinary(this.innerData.Created); }
    }

    public DateTime ExpireAt
    {
        // For example, a 90-minute lifetime gives an expiry 1.5 hours after CreatedAt.
        get { return CreatedAt.AddMinutes(this.innerData.LifetimeInMiniutes); }
    }
}
