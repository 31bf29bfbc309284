/*
 * Reads a receipt file stored as a BER-encoded PKCS #7 container, unwraps it to the signed payload
 * and turns the payload's attribute set into an AppReceipt with nested purchase records. BerNode
 * does all byte-level decoding: each node holds the shared byte array plus the class, tag, offset
 * and length of its content, and children come from ReadConstruct or from reparsing a node's
 * content. PKCS7ContentInfo and PKCS7SignedData peel the outer layers, AppReceiptAttribute reads
 * each type, version and value triple, and AppReceipt and InAppPurchaseReceipt pick fields by
 * attribute type. LoadReceiptFile is the entry point.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

public static class IAP {

	/// <summary>
	/// One decoded BER element that copies no bytes: data is the whole buffer and offset and length
	/// locate the content, so every node from one file shares one array.
	/// </summary>
	public class BerNode {
		public byte[] data;
		public uint offset;
		public uint length;
		public uint typeClass;
		public uint typeConstruct;
		public uint typeTag;

		public BerNode() {
		}

		/// <summary>
		/// Decodes the identifier and length octets at cursor and returns header plus content size,
		/// letting callers step to the next sibling. For example 30 82 01 00 gives class 0,
		/// constructed, tag 16 (SEQUENCE), a two-byte length of 256, offset just past the header
		/// and a return of 260. Throws when the content would run past maxlength bytes from the
		/// start.
		/// </summary>
		public uint Parse(byte[] _data, uint cursor, uint maxlength) {
			data = _data;
			uint startOffset = cursor;
			uint descriptor = data[cursor++];
			
			typeClass = descriptor >> 6;
			typeConstruct = (descriptor >> 5) & 1;
			typeTag = descriptor & 31;
			
			// Tag 31 means the real tag follows in base-128 bytes, each with the high bit set
			// except the last.
			if (typeTag == 31) {	// long form, future tags
				typeTag = 0;
				do {
					typeTag = (typeTag << 7) + (data[cursor] & 0x7Fu);
				} while ((data[cursor++] & 0x80) != 0);
			}
			
			length = 0;
			if (data[cursor] == 0x80) {
				throw new Exception("can't handle indefinite length");

			} else if (data[cursor] < 128) {
				length = data[cursor++];
			} else {
				// Long form: the low seven bits count the big-endian length bytes that follow.
				int lengthSize = data[cursor++] & 0x7F;
				while (lengthSize-- > 0) {
					length = (length << 8) + data[cursor++];
				}
			}
			
			if (cursor + length > startOffset + maxlength) {
				throw new Exception("bad object length");
			}

			this.offset = cursor;
			return length + (cursor - startOffset);
		}

		/// <summary>
		/// Reparses a node's content as one inner element, as needed for OCTET STRING values that
		/// wrap further BER. For a BIT STRING the first content byte, the unused-bits count, is
		/// skipped. Throws unless the inner element fills the content exactly.
		/// </summary>
		public void Parse(BerNode node) {
			uint subOffset;
			uint subMaxlength;
			if (node.IsUniType(BerUniTag.BIT_STRING)) {
				subOffset = node.offset + 1;
				subMaxlength = node.length - 1;
			} else {
				subOffset = node.offset;
				subMaxlength = node.length;
			}
			
			uint length = Parse(node.data, subOffset, subMaxlength);
			if (length != subMaxlength) {
				throw new Exception();
			}
		}

		public bool IsType(uint berClass, uint berConstruct, uint berTag) {
			return typeClass == berClass
				&& typeConstruct == berConstruct
				&& typeTag == berTag;
		}

		public bool IsUniType(BerUniTag type) {
			return typeClass == 0
				&& typeTag == (uint)type;
		}

		public bool IsConstruct() {
			return typeConstruct != 0;
		}
		
		/// <summary>
		/// Returns null for tags it doesn't treat as text, which lets Format fall through to
		/// integer and OID rendering.
		/// </summary>
		public string ReadString() {
			if (typeClass == 0 && (
					typeTag == (uint)BerUniTag.UTF8_STRING
					|| typeTag == (uint)BerUniTag.PRINTABLE_STRING
					|| typeTag == (uint)BerUniTag.UTCTime
					)) {
				return Encoding.UTF8.GetString(data, (int)offset, (int)length);
			} else if (IsUniType(BerUniTag.IA5_STRING)) {
				return Encoding.ASCII.GetString(data, (int)offset, (int)length);
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// Unsigned big-endian accumulation, e.g. 01 00 gives 256; Format only calls it for eight
		/// bytes or fewer, since more would shift out of the long.
		/// </summary>
		public long ReadInt() {
			long value = 0;
			for (int i = 0; i < length; i++) {
				value = (value << 8) + data[offset + i];
			}
			return value;
		}
		
		public byte[] ReadRaw() {
			byte[] raw = new byte [length];
			Array.Copy(data, offset, raw, 0, length);
			return raw;
		}
		
		/// <summary>
		/// Walks the content as a run of siblings, advancing by each child's returned size; the
		/// bytes left are passed as maxlength so no child can claim bytes past its parent.
		/// </summary>
		public BerNode[] ReadConstruct() {
			List<BerNode> sub = new List<BerNode>();
			uint nextOffset = offset + length;
			uint cursor = offset;
			while (cursor < nextOffset) {
				BerNode child = new BerNode();
				cursor += child.Parse(data, cursor, nextOffset - cursor);
				sub.Add(child);
			}
			return sub.ToArray();
		}
		
		/// <summary>
		/// The first byte packs two arcs as 40 * first + second; later arcs are base-128 and end at
		/// a byte below 128. For 2A 86 48: 42 % 40 = 2 and (42 - 2) / 40 = 1 give "1.2", then (6
		/// &lt;&lt; 7) + 0x48 = 840 gives "1.2.840".
		/// </summary>
		public string ReadOID() {
			string oid;
			int byte0 = data[offset] % 40;
			int byte1 = (data[offset] - byte0) / 40;
			oid = string.Format("{0}.{1}", byte1, byte0);
			
			uint tag = 0;
			for (int i = 1; i < length; i++) {
				tag = (tag << 7) + (data[offset + i] & 127u);
				if (data[offset + i] < 128) {
					oid = oid + "." + tag;
					tag = 0;
				}
			}
			return oid;
		}
		
		/// <summary>
		/// Debug dump: one line per element, children recursively one tab deeper; universal tags
		/// print their enum name, other classes print class:construct:tag.
		/// </summary>
		public string Format(int indent) {
			string str = string.Empty;
			for (int i = 0; i < indent; i++) {
				str += "\t";
			}
			
			if (typeClass == 0) {
				str += string.Format("[{0}] ({1} bytes)", ((BerUniTag)typeTag).ToString(), length);
				string s = ReadString();
				if (s != null) {
					str += " \"" + s + "\"";
				} else if (typeTag == (uint)BerUniTag.INTEGER) {
					if (length <= 8) {
						str += " " + ReadInt().ToString();
					} else {
						for (int i = 0; i < length; i++) {
							str += " 0x" + data[offset + i].ToString("X2") + ",";
						}
					}
				} else if (typeTag == (uint)BerUniTag.OID) {
					str += " " + ReadOID();
				}
				str += "\n";
				
			} else {
				str += string.Format("[{0}:{1}:{2}] ({3} bytes)\n", typeClass, typeConstruct, typeTag, length);
			}
			
			if (typeConstruct != 0) {
				BerNode [] nodes = ReadConstruct();
				foreach (BerNode node in nodes) {
					str += node.Format(indent + 1);
				}
			}
			
			return str;
		}

	}

	/// <summary>
	/// One purchase record; Parse never sets vendorIdentifier, so it reaches JSON only when
	/// assigned elsewhere.
	/// </summary>
	public class InAppPurchaseReceipt {
		public long quantity;
		public string product_id;
		public string transaction_id;
		public string purchase_date;
		public string original_transaction_id;
		public string original_purchase_date;
		public string vendorIdentifier;

		public InAppPurchaseReceipt() {
		}

		/// <summary>
		/// The payload is an OCTET STRING wrapping a SET of attribute sequences; unknown types are
		/// skipped and a repeated type overwrites the earlier value.
		/// </summary>
		public void Parse(BerNode payload) {
			BerNode node = new BerNode();
			node.Parse(payload);

			if (!node.IsUniType(BerUniTag.SET)) {
				throw new Exception();
			}
			
			BerNode[] attrs = node.ReadConstruct();
			foreach (BerNode attr in attrs) {
				AppReceiptAttribute a = new AppReceiptAttribute();
				a.Parse(attr);
				if (a.type == 1701) {
					quantity = a.ReadInt();
				} else if (a.type == 1702) {
					product_id = a.ReadString();
				} else if (a.type == 1703) {
					transaction_id = a.ReadString();
				} else if (a.type == 1704) {
					purchase_date = a.ReadString();
				} else if (a.type == 1705) {
					original_transaction_id = a.ReadString();
				} else if (a.type == 1706) {
					original_purchase_date = a.ReadString();
				}
			}
		}
		
		Dictionary<string, object> ToJsonObject() {
			var map = new Dictionary<string, object>();
			map.Add("quantity", quantity);
			map.Add("product_id", product_id);
			map.Add("transaction_id", transaction_id);
			map.Add("purchase_date", purchase_date);
			map.Add("original_transaction_id", original_transaction_id);
			map.Add("original_purchase_date", original_purchase_date);
			if (vendorIdentifier != null) {
				map.Add("vendorIdentifier", vendorIdentifier);
			}
			return map;
		}

		public string ToJson() {
			return MiniJSON.Json.Serialize(ToJsonObject());
		}

	}

	public enum BerUniTag : uint {
		EOC = 0,
		BOOLEAN = 1,
		INTEGER = 2,
		BIT_STRING = 3,
		OCTET_STRING = 4,
		NULL = 5,
		OID = 6,
		OBJ_DESC = 7,
		EXTERNAL = 8,
		REAL = 9,
		ENUMERATED = 10,
		UTF8_STRING = 12,
		RELATIVE_OID = 13,
		SEQUENCE = 16,
		SET = 17,
		NUMERIC_STRING = 18,
		PRINTABLE_STRING = 19,
		IA5_STRING = 22,
		UTCTime = 23,
	}

	/// <summary>
	/// Expects SEQUENCE { OID, [0] content }, where [0] is context-specific class 2, constructed,
	/// tag 0, and must wrap exactly one element. The OID bytes are kept raw and not compared.
	/// </summary>
	private class PKCS7ContentInfo {
		public byte[] oid;
		public BerNode content;

		public PKCS7ContentInfo() {
		}

		public void Parse(BerNode node) {
			if (!(node.IsConstruct() && node.IsUniType(BerUniTag.SEQUENCE))) {
				throw new Exception();
			}
			BerNode[] children = node.ReadConstruct();
			if (!(children[0].IsUniType(BerUniTag.OID)) || !(children[1].IsType(2, 1, 0))) {
				throw new Exception();			
			}
			oid = children[0].ReadRaw();
			BerNode[] wrapper = children[1].ReadConstruct();
			if (wrapper.Length != 1) {
				throw new Exception();
			}
			content = wrapper[0];
		}
	}

	private class PKCS7SignedData {
		public PKCS7ContentInfo contentInfo;

		public PKCS7SignedData() {
		}

		/// <summary>
		/// Takes the third child, which in PKCS #7 SignedData follows the version and digest
		/// algorithm set and holds the encapsulated content info.
		/// </summary>
		public void Parse(BerNode node) {
			if (!(node.IsConstruct() && node.IsUniType(BerUniTag.SEQUENCE))) {
				throw new Exception();
			}
			
			BerNode[] topLevelChildren = node.ReadConstruct();
			
			this.contentInfo = new PKCS7ContentInfo();
			contentInfo.Parse(topLevelChildren[2]);
		}
	}

	/// <summary>
	/// Each attribute is SEQUENCE { INTEGER type, INTEGER version, OCTET STRING value }; value
	/// stays a node so callers decode it by type.
	/// </summary>
	private class AppReceiptAttribute {
		public long type;
		public long version;
		public BerNode value;
		
		public AppReceiptAttribute() {
		}

		public void Parse(BerNode node) {
			if (!(node.IsConstruct() && node.IsUniType(BerUniTag.SEQUENCE))) {
				throw new Exception();
			}
			BerNode[] children = node.ReadConstruct();
			if (!(children[0].IsUniType(BerUniTag.INTEGER)
					&& children[1].IsUniType(BerUniTag.INTEGER)
					&& children[2].IsUniType(BerUniTag.OCTET_STRING)
					)) {
				throw new Exception();
			}
			
			this.type = children[0].ReadInt();
			this.version = children[1].ReadInt();
			this.value = children[2];
		}
		
		/// <summary>
		/// The OCTET STRING wraps its own BER element, so it is reparsed first; throws if that
		/// element isn't an INTEGER.
		/// </summary>
		public long ReadInt() {
			BerNode tmp = new BerNode();
			tmp.Parse(value);
			if (!tmp.IsUniType(BerUniTag.INTEGER)) {
				throw new Exception();
			}
			return tmp.ReadInt();
		}

		public string ReadString() {
			BerNode tmp = new BerNode();
			tmp.Parse(value);
			if (!(tmp.IsUniType(BerUniTag.UTF8_STRING) || tmp.IsUniType(BerUniTag.IA5_STRING))) {
				throw new Exception();
			}
			return tmp.ReadString();
		}
	}

	public class AppReceipt {
		public string bundle_id;
		public string application_version;
		public string original_application_version;
		public byte [] opaque;
		public byte [] hash;
		public InAppPurchaseReceipt [] in_app;
		public byte[] raw;

		public AppReceipt() {
		}

		/// <summary>
		/// Type 17 values each become one InAppPurchaseReceipt in file order; types 4 and 5 keep
		/// the content bytes without reparsing; other types are ignored.
		/// </summary>
		public void Parse(BerNode payload) {
			BerNode node = new BerNode();
			node.Parse(payload);

			if (!node.IsUniType(BerUniTag.SET)) {
				throw new Exception();
			}
			BerNode[] attrs = node.ReadConstruct();

			List<InAppPurchaseReceipt> iaps = new List<InAppPurchaseReceipt>();

			foreach (BerNode attr in attrs) {
				AppReceiptAttribute a = new AppReceiptAttribute();
				a.Parse(attr);

				if (a.type == 17) {
					InAppPurchaseReceipt purchase = new InAppPurchaseReceipt();
					purchase.Parse(a.value);
					iaps.Add(purchase);
				} else if (a.type == 2) {
					bundle_id = a.ReadString();
				} else if (a.type == 3) {
					application_version = a.ReadString();
				} else if (a.type == 19) {
					original_application_version = a.ReadString();
				} else if (a.type == 4) {
					opaque = a.value.ReadRaw();
				} else if (a.type == 5) {
					hash = a.value.ReadRaw();
				}
			}

			this.in_app = iaps.ToArray();
		}
	}

	/// <summary>
	/// Unwraps the outer ContentInfo, the SignedData inside it and its inner ContentInfo, whose
	/// content must be an OCTET STRING holding the attribute set; any structural mismatch throws.
	/// </summary>
	private static AppReceipt ParseReceipt(byte[] data, uint cursor, uint maxlength) {
		BerNode receiptStructure = new BerNode();
		receiptStructure.Parse(data, cursor, maxlength);
		
		PKCS7ContentInfo pkcs7 = new PKCS7ContentInfo();
		pkcs7.Parse(receiptStructure);
		
		PKCS7SignedData content = new PKCS7SignedData();
		content.Parse(pkcs7.content);
		if (!content.contentInfo.content.IsUniType(BerUniTag.OCTET_STRING)) {
			throw new Exception();
		}

		AppReceipt receipt = new AppReceipt();
		receipt.Parse(content.contentInfo.content);
		receipt.raw = data;
		return receipt;
	}
	
	/// <summary>
	/// Returns null before reading when the path is null or missing or the genuine check is
	/// unavailable or fails. If ParseReceipt throws, the assignment never completes, so receipt
	/// stays null after logging; a receipt whose bundle_id differs from the running app's
	/// identifier is discarded.
	/// </summary>
	public static AppReceipt LoadReceiptFile(string path) {
		if (path == null || !File.Exists(path)) {
			Debug.Log("APP RECEIPT FILE DOES NOT EXIST AT PATH: " + path);
			return null;
		} else if (!Application.genuineCheckAvailable || !Application.genuine) {
			Debug.Log("APPLICATION GENUINE CHECK FAILED!");
			return null;
		}
		
		byte[] data;
		data = File.ReadAllBytes(path);
		
		AppReceipt receipt = null;
		if (data != null) {
			try {
				receipt = ParseReceipt(data, 0, (uint)data.Length);
				if (!receipt.bundle_id.Equals(Application.bundleIdentifier)) {
					Debug.Log("FAILED TO MATCH BUNDLE_ID IN APP RECEIPT FILE");
					receipt = null;
				}
			} catch {
				Debug.Log("FAILED TO PARSE APP RECEIPT FILE");
			}
		} else {
			Debug.Log("FAILED TO LOAD APP RECEIPT FILE");
		}
		return receipt;
	}

}
