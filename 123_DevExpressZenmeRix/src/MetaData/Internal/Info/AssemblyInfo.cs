using System;
using System.Security.Cryptography;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// The Assembly row of a scope: the assembly's name, version, culture and public key.
	/// </summary>
	internal class AssemblyInfo : RowBasedInfo, IAssemblyInfo {
		MetaDataAssemblyRow m_Row;

		public AssemblyInfo(MetaDataScope scope, uint token)
			: base(scope, token) {
			m_Row = (MetaDataAssemblyRow)Scope.FindRowByToken(token);
		}

		public override string Name {
			get { return m_Row.Name; }
		}
		public string FullName {
			get { return GetFullName(m_Row.Name, m_Row.Version, m_Row.Culture, GetPublicKeyToken(m_Row.PublicKey)); }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames ? FullName : Name);
		}

		/// <summary>
		/// The display name, e.g. "mscorlib, Version=4.0.0.0, Culture=neutral,
		/// PublicKeyToken=b77a5c561934e089".
		/// </summary>
		internal static string GetFullName(string name, Version version, string culture, byte[] publicKeyToken) {
			StringBuilder builder = new StringBuilder(name);
			builder.Append(", Version=").Append(version);
			builder.Append(", Culture=").Append(string.IsNullOrEmpty(culture) ? "neutral" : culture);
			builder.Append(", PublicKeyToken=");
			if(publicKeyToken == null || publicKeyToken.Length == 0)
				builder.Append("null");
			else
				foreach(byte b in publicKeyToken)
					builder.Append(b.ToString("x2"));
			return builder.ToString();
		}
		/// <summary>
		/// The token is the last 8 bytes of the key's SHA-1 hash, in reverse order.
		/// </summary>
		internal static byte[] GetPublicKeyToken(byte[] publicKey) {
			if(publicKey == null || publicKey.Length == 0)
				return null;
			byte[] hash;
			using(SHA1 sha1 = SHA1.Create())
				hash = sha1.ComputeHash(publicKey);
			byte[] token = new byte[8];
			for(int i = 0; i < 8; i++)
				token[i] = hash[hash.Length - 1 - i];
			return token;
		}
	}
}
