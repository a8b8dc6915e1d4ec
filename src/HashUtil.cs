/*
 * Hashes UTF-8 text to lowercase hex with SHA-256 or SHA-1, and makes random 11-digit identifiers
 * from 4 random bytes. The identifier is the bytes read as an unsigned integer reduced to 8
 * digits, followed by a 3-digit byte-sum checksum.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class HashUtil
{
    public static string GetSHA256(string source)
    {
        SHA256Managed sha256 = new SHA256Managed();
        StringBuilder hash = new StringBuilder();
        byte[] hasharray = sha256.ComputeHash(Encoding.UTF8.GetBytes(source), 0, Encoding.UTF8.GetByteCount(source));

        // Each byte becomes two hex digits, so SHA-256 gives 64 characters and SHA-1 gives 40.
        Array.ForEach(hasharray, elem => hash.Append(elem.ToString("x2")));

        return hash.ToString();
    }

    public static string GetSHA1(string source)
    {
        SHA1Managed sha1 = new SHA1Managed();
        StringBuilder hash = new StringBuilder();
        byte[] hasharray = sha1.ComputeHash(Encoding.UTF8.GetBytes(source), 0, Encoding.UTF8.GetByteCount(source));

        Array.ForEach(hasharray, elem => hash.Append(elem.ToString("x2")));

        return hash.ToString();
    }

    public static string GetCustomerID()
    {
        byte[] seed = new byte[4];

        RandomNumberGenerator random = RandomNumberGenerator.Create();
        random.GetBytes(seed);

        // The modulus keeps the number in the range 0 to 99999999. On a little-endian platform,
        // bytes 1,2,3,4 give 67305985.
        uint customerNumber = BitConverter.ToUInt32(seed, 0) % 100000000;

        byte checksum = 0;
        // The sum wraps within a byte, so the checksum is 0 to 255. With bytes 1,2,3,4 it is 10.
        Array.ForEach(seed, elem => checksum += elem);

        string integerCustomerID = string.Format("{0,8:D8}{1,3:D3}", customerNumber, checksum);

        // Zero-padding gives "67305985010", which is then grouped as "6730 5985 010".
        return string.Format("{0:0000 0000 000}", Decimal.Parse(integerCustomerID));
    }

    public static UInt64 GetSerial()
    {
        UInt64 serial;

        byte[] seed = new byte[4];

        RandomNumberGenerator random = RandomNumberGenerator.Create();
        random.GetBytes(seed);

        uint customerNumber = BitConverter.ToUInt32(seed, 0) % 100000000;

        byte checksum = 0;
        Array.ForEach(seed, elem => checksum += elem);

        string integerCustomerID = string.Format("{0,8:D8}{1,3:D3}", customerNumber, checksum);
        // The same 11-digit string is parsed as a number, giving 67305985010 in the example.
        serial = Convert.ToUInt64(integerCustomerID);

        return serial;
    }
}
