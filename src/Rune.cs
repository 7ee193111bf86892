/*
 * A rune loaded from and saved to XML attributes. Equality and ordering use the code only.
 * ToString prefers namestr over name, and Tooltip shows the name, the level, and the weapon, armor
 * and shield descriptions on separate lines.
 */
using System.Xml;
using System;

namespace MedianRSU
{
	internal class Rune : IEquatable<Rune>, IComparable<Rune>
	{
		public String code, name, namestr, weaponDesc, armorDesc, shieldDesc;
		public int lvlReq, tiers;
		public ulong flag;
		
		// Tooltip
		public String Tooltip() {
			String tooltipOutput = name + " [" + lvlReq + "] : \r\n" +
					"\r\n  Weapons:\t" + weaponDesc +
					"\r\n  Armors:\t" + armorDesc +
					"\r\n  Shields:\t" + shieldDesc;
			return tooltipOutput;
		}
		
		public Rune(XmlTextReader xml) {
			// Missing text attributes become "". Missing or unparsable numbers become 0.
			code = xml.GetAttribute("Code") ?? "";
			name = xml.GetAttribute("Name") ?? "";
			namestr = xml.GetAttribute("NameStr") ?? "";
			weaponDesc = xml.GetAttribute("WeaponDesc") ?? "";
			armorDesc = xml.GetAttribute("ArmorDesc") ?? "";
			shieldDesc = xml.GetAttribute("ShieldDesc") ?? "";
			int i;
			tiers = Int32.TryParse(xml.GetAttribute("Tiers"), out i) ? i : 0;
			lvlReq = Int32.TryParse(xml.GetAttribute("Level"), out i) ? i : 0;
			ulong j;
			// RuneFlag is read as hexadecimal, the same form that ToXML writes.
			flag = UInt64.TryParse(xml.GetAttribute("RuneFlag"), System.Globalization.NumberStyles.HexNumber, null, out j) ? j : 0;
		}
		
		/// <summary>
		/// Writes one ITEM element with the attribute names the XML constructor reads, so a rune
		/// saved here loads back with the same values.
		/// </summary>
		public void ToXML(XmlTextWriter xml) {
			xml.WriteStartElement("ITEM");
			xml.WriteAttributeString("Name", name);
			xml.WriteAttributeString("NameStr", namestr);
			xml.WriteAttributeString("Code", code);
			xml.WriteAttributeString("WeaponDesc", weaponDesc);
			xml.WriteAttributeString("ArmorDesc", armorDesc);
			xml.WriteAttributeString("ShieldDesc", shieldDesc);
			xml.WriteAttributeString("Level", lvlReq.ToString());
			xml.WriteAttributeString("Tiers", tiers.ToString());
			// X16 writes the flag as exactly 16 hex digits with leading zeros.
			xml.WriteAttributeString("RuneFlag", flag.ToString("X16"));
			xml.WriteEndElement();
		}
		public static bool CodeIs(Rune r) {
			// CodeIs compares against the static rcode, so rcode must be set before CodeIs is used
			// as a predicate, for example with List.Find. Because rcode is shared by all callers,
			// only one such search can run at a time.
			return r.code.Equals(rcode);
		}

		// constructor
		public Rune() {
			name = "";
			namestr = "";
			code = "";
			weaponDesc = "";
			armorDesc = "";
			shieldDesc = "";
			lvlReq = 0;
		}

		public bool Equals(Rune other) {
			return code.Equals(other.code);
		}
		public int CompareTo(Rune comparee) {
			return code.CompareTo(comparee.code);
		}
		public static string rcode = "";
		
		public override string ToString()
		{
			return namestr != "" ? namestr : name ;
		}

	}
}
