/*
 * One skill entry read from and written to an XML ITEM element with Id, Name and Class attributes.
 * Equality and ordering compare only id.
 */
using System;
using System.Xml;

namespace MedianRSU
{
	class SkillsItem : IEquatable<SkillsItem>, IComparable<SkillsItem>
	{
		public string name;
		public string skilldesc;
		public string charclass;
		public int id = -1;

		public SkillsItem() { }

		public SkillsItem(XmlTextReader xml)
		{
			// The Name attribute fills skilldesc, which ToXML writes back as Name. A missing
			// attribute gives "", and a missing or non-integer Id gives -1.
			skilldesc = xml.GetAttribute("Name") ?? "";
			charclass = xml.GetAttribute("Class") ?? "";

			int i;
			id = Int32.TryParse(xml.GetAttribute("Id"), out i) ? i : -1;
		}

		public bool Equals(SkillsItem other) { return this.id.Equals(other.id); }
		public int CompareTo(SkillsItem comparee) { return this.id.CompareTo(comparee.id); }

		public void ToXML(XmlTextWriter xml)
		{
			xml.WriteStartElement("ITEM");
			// Id is zero-padded to three characters, so 7 is written as "007" and 123 stays "123".
			xml.WriteAttributeString("Id", this.id.ToString().PadLeft(3, '0'));
			xml.WriteAttributeString("Name", this.skilldesc);

			xml.WriteAttributeString("Class", this.charclass);
			xml.WriteEndElement();
		}
	}
}
