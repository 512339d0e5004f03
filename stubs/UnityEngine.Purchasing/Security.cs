// Stand-in for UnityEngine.Purchasing.Security (Unity IAP receipt validation) and the tangle classes that Unity
// IAP's obfuscator generates for a project (GooglePlayTangle, AppleTangle): here their Data() is an empty array,
// no key is made or decoded. With no key no receipt can be checked, so CrossPlatformValidator.Validate rejects
// every receipt with IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("no store key: the receipt cannot be validated");
		}
	}

	public class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}
