/*
 * Models catalogue entries that are read from XML, written back to XML, rendered as RTF and
 * filtered for display. Set holds a named group with partial and full bonus texts, and Item is the
 * base for three kinds: RuneWord, Unique and SetItems. Each kind's XML constructor reads one ITEM
 * element and sets rus to its kind code, and ToXML writes the same attributes back in a form the
 * constructor parses again. SetGetVisible recomputes and caches the visible flag from a kind bit,
 * an inclusive level range, item and class flags and a kind-specific mask. For SetItems the result
 * also depends on setSelected, which Set.IsSelected pushes to every entry already in setItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace MedianRSU
{
    /// <summary>
    /// Equality and ordering both depend only on checkname, so two sets with the same checkname but
    /// different names count as equal. Both need checkname to be non-null, and the parameterless
    /// constructor leaves it null.
    /// </summary>
    class Set : IEquatable<Set>, IComparable<Set>
    {
        public String name;
        /// <summary>
        /// When the CheckName attribute is absent this falls back to name, so sorting and equality
        /// still have a key.
        /// </summary>
        public String checkname;
        public String index;
        public String pdesc = "";
        public String fdesc = "";
        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Copies the value to each SetItems currently in setItems. A SetItems added later
            // keeps its own setSelected until the property is assigned again.
            set
            {
                this.isSelected = value;
                foreach (SetItems i in setItems)
                {
                    i.setSelected = value;
                }
            }
        }
        public List<SetItems> setItems = new List<SetItems>();

        public Set()
        {

        }

        /// <summary>
        /// The reader must sit on the set's element so the attributes can be read. The loop then
        /// reads DESCP and DESCF children in any order and stops at the first node that is neither
        /// an element nor whitespace, such as the closing tag. A missing child leaves that text as
        /// "".
        /// </summary>
        public Set(XmlTextReader xml)
        {
            this.name = xml.GetAttribute("Name") ?? "";
            this.checkname = xml.GetAttribute("CheckName") ?? this.name;
            this.index = xml.GetAttribute("Index") ?? "";

            while (xml.Read() && (xml.NodeType == XmlNodeType.Element || xml.NodeType == XmlNodeType.Whitespace))
            {

                if (xml.LocalName.ToUpperInvariant() == "DESCP")
                {
                    // Trims only leading and trailing CR and LF, which removes the "\r\n" padding
                    // that ToXML adds. Spaces or tabs from indentation are kept.
                    this.pdesc = xml.ReadString().TrimStart(new char[] { '\r', '\n' }).TrimEnd(new char[] { '\r', '\n' });
                }

                if (xml.LocalName.ToUpperInvariant() == "DESCF")
                {
                    this.fdesc = xml.ReadString().TrimStart(new char[] { '\r', '\n' }).TrimEnd(new char[] { '\r', '\n' });
                }
            }
        }

        /// <summary>
        /// Writes the attributes and DESCP/DESCF children that the XML constructor reads back. The
        /// padding around each text is stripped again on load, so the round trip keeps the text
        /// unchanged.
        /// </summary>
        public void ToXML(XmlTextWriter xml)
        {
            xml.WriteStartElement("ITEM");

            xml.WriteAttributeString("Name", this.name);
            xml.WriteAttributeString("CheckName", this.checkname);
            xml.WriteAttributeString("Index", this.index);

            xml.WriteStartElement("DESCP");
            xml.WriteString("\r\n" + this.pdesc + "\r\n");
            xml.WriteEndElement();

            xml.WriteStartElement("DESCF");
            xml.WriteString("\r\n" + this.fdesc + "\r\n");
            xml.WriteEndElement();

            xml.WriteEndElement();
        }

        public bool Equals(Set other)
        {
            // string.Equals compares ordinally and case-sensitively, while string.CompareTo below
            // is culture-sensitive, so the two can disagree for some strings.
            return this.checkname.Equals(other.checkname);
        }

        public int CompareTo(Set comparee)
        {
            return this.checkname.CompareTo(comparee.checkname);
        }

        public override string ToString()
        {
            return this.checkname;
        }
    }


    /// <summary>
    /// Base entry with shared fields and do-nothing virtual members. CreateRtf and CreateRtfInfo
    /// fill rtf and rtfinfo, and callers read those fields after calling them.
    /// </summary>
    class Item
    {
        public String name;
        public Tools.Flags itemFlag;
        public Byte classFlag;
        public Int32 lvlReq;
        public String desc;
        public Boolean visible;
        public Int32 filterNbr;
        /// <summary>
        /// Kind code set by each XML constructor: 0 for RuneWord, 1 for Unique, 2 for SetItems. The
        /// base RUS maps any other value to "Some Item".
        /// </summary>
        public Int32 rus;
        public String rtf;
        public String rtfinfo;

        /// <summary>
        /// Opens an RTF group with one font and a color table whose ten listed colors are indexes 1
        /// to 10; index 0 is the automatic color. \fs18 sets a 9-point size and \qc centers text.
        /// Every string built from it must end with RTFend to close the group.
        /// </summary>
        public static String RTFheaher = @"{\rtf1\ansi {\fonttbl{\f0\fnil\fcharset0 Arial;}}{\colortbl;\red165\green73\blue60;\red0\green196\blue0;\red81\green79\blue80;\red72\green80\blue184;\red144\green136\blue88;\red0\green0\blue0;\red200\green132\blue57;\red211\green184\blue113;\red157\green40\blue233;\red175\green175\blue175;} \fs18\qc";
        public static String RTFend = "}";

        public virtual void CreateRtf()
        {
        }

        public String Name
        {
            get
            {
                return this.name;
            }
        }

        public int Level
        {
            get
            {
                return this.lvlReq;
            }
        }

        public virtual String Info
        {
            get
            {
                return "";
            }
        }

        public virtual String RUS
        {
            get
            {
                switch (this.rus)
                {
                    case 0:
                        return "Rune/Jewel Word";
                    case 1:
                        return "Unique";
                    case 2:
                        return "Set Item";
                    default:
                        return "Some Item";
                }
            }
        }

        public virtual String GetInfoRtf()
        {
            return "";
        }

        public virtual void CreateRtfInfo()
        {
        }

        /// <summary>
        /// The base version ignores all arguments and returns the last cached value.
        /// </summary>
        public virtual Boolean SetGetVisible(Int32 _rus, Int32 levelmin, Int32 levelmax, Tools.Flags f, Byte b, UInt64 ul, Int32 unique)
        {
            return this.visible;
        }

        public virtual String Tooltip()
        {
            return "";
        }

        /// <summary>
        /// These two methods fit the Predicate&lt;Item&gt; shape and read only the cached flag, so
        /// SetGetVisible must run first for them to reflect the current filter.
        /// </summary>
        public static bool IsVisible(Item item)
        {
            return item.visible;
        }

        public static bool IsNotVisible(Item item)
        {
            return !item.visible;
        }

        public virtual void ToXML(XmlTextWriter xml)
        {
        }

        public override string ToString()
        {
            return this.name;
        }

        public virtual String GetText(FilterProperties f)
        {
            return "";
        }

    }

    class RuneWord : Item
    {
        public String runeName;
        public Rune[] runes = new Rune[6];
        /// <summary>
        /// Six rune slots that map to attributes R0 to R5. The XML constructor turns a missing
        /// attribute into "", never null.
        /// </summary>
        public String[] runesCodes = new String[6];
        public UInt64 runeFlag;
        public String iTypeAllowed;

        public override void CreateRtf()
        {
            // Puts the name in bold color 5, then runeName in color 10, a blank line, and desc in
            // color 4. CRLF pairs in name and desc become \par line breaks. Both fields must be
            // non-null, which the XML constructor guarantees.
            this.rtf = RTFheaher + " \\cf5\\b " + name.Replace("\r\n", @"\par ") + " \\b0" + @"\par" + @"\cf10 " + runeName
                + @"\par \par" + @"\cf4 " + desc.Replace("\r\n", @"\par ") + RTFend;
        }


        /// <summary>
        /// Lists non-empty codes with consecutive numbers and skips empty slots. For example, codes
        /// {"A","","B","","",""} give "[1] A" and "[2] B". The output matches GetInfoRtf, but here
        /// it is cached in rtfinfo.
        /// </summary>
        public override void CreateRtfInfo()
        {
            StringBuilder sb = new StringBuilder(RTFheaher + " \\cf10\\b\\ul Runes Order:" + @"\par\par" + @"\par" + @"\ul0");
            sb.Append(" \\cf5\\fs20" + @"\ql ");
            int i = 1;
            for (int n = 0; n < this.runesCodes.Length; n++)
            {
                if (runesCodes[n] != "")
                {
                    sb.Append("[" + i + "]" + @"\tab ");
                    sb.Append(runesCodes[n]);
                    sb.Append(@"\par ");
                    i++;
                }
            }
            sb.Append(RTFend);
            this.rtfinfo = sb.ToString();
        }

        public override String RUS
        {
            get
            {
                // With no runeName, the codes are joined with dots and trailing dots are removed.
                // For example, {"A","B","","","",""} gives "A.B....." and then "A.B". An empty
                // slot between codes leaves a double dot, as in "A..B".
                if (this.runeName != "")
                    return this.runeName;
                else
                    return string.Join(".", this.runesCodes).TrimEnd(new char[] { '.' });
            }
        }

        public override String Info
        {
            get
            {
                return this.iTypeAllowed;
            }
        }

        public override String GetInfoRtf()
        {
            StringBuilder sb = new StringBuilder(RTFheaher + " \\cf10\\b\\ul Runes Order:" + @"\par\par" + @"\par" + @"\ul0");
            sb.Append(" \\cf5\\fs20" + @"\ql ");
            int i = 1;
            for (int n = 0; n < this.runesCodes.Length; n++)
            {
                if (runesCodes[n] != "")
                {
                    sb.Append("[" + i + "]" + @"\tab ");
                    sb.Append(runesCodes[n]);
                    sb.Append(@"\par ");
                    i++;
                }
            }
            sb.Append(RTFend);
            return sb.ToString();
        }


        public RuneWord()
        {
        }
        public RuneWord(XmlTextReader xml)
        {
            this.rus = 0;

            this.name = xml.GetAttribute("Name") ?? "";
            this.runeName = xml.GetAttribute("RuneName") ?? "";
            for (int n = 0; n < this.runesCodes.Length; n++)
            {
                this.runesCodes[n] = xml.GetAttribute("R" + n) ?? "";
            }
            Int32 i;
            // A missing or non-numeric Level becomes 0.
            this.lvlReq = (Int32.TryParse(xml.GetAttribute("Level"), out i) ? i : 0);
            this.iTypeAllowed = xml.GetAttribute("Type") ?? "";
            UInt64 ui;
            Tools.Flags.TryParse(xml.GetAttribute("ItemFlag"), out this.itemFlag);
            // RuneFlag and ClassFlag are parsed as plain hex without a 0x prefix, which matches
            // the X16 and X2 formats ToXML writes. An unparsable value becomes 0.
            this.runeFlag = (UInt64.TryParse(xml.GetAttribute("RuneFlag"), System.Globalization.NumberStyles.HexNumber, null, out ui) ? ui : 0);
            Byte cf;
            this.classFlag = (Byte.TryParse(xml.GetAttribute("ClassFlag"), System.Globalization.NumberStyles.HexNumber, null, out cf) ? cf : (Byte)0x0);
            // Takes the element's own text as the description. Unlike Set and SetItems, a rune
            // word has no child elements.
            this.desc = xml.ReadString().TrimStart(new char[] { '\r', '\n' }).TrimEnd(new char[] { '\r', '\n' });
        }
        public override void ToXML(XmlTextWriter xml)
        {
            xml.WriteStartElement("ITEM");

            xml.WriteAttributeString("Name", this.name);
            xml.WriteAttributeString("RuneName", this.runeName);
            // Writes R0 to R5 for every non-null slot. Slots loaded from XML hold "" rather than
            // null, so a rune word read from XML writes all six attributes, some of them empty.
            for (int i = 0; i < 6; i++)
            {
                if (this.runesCodes[i] != null)
                {
                    xml.WriteAttributeString("R" + i, this.runesCodes[i]);
                }
            }
            xml.WriteAttributeString("Level", this.lvlReq.ToString());
            xml.WriteAttributeString("Type", this.iTypeAllowed);
            xml.WriteAttributeString("ItemFlag", this.itemFlag.ToString());
            xml.WriteAttributeString("RuneFlag", this.runeFlag.ToString("X16"));
            xml.WriteAttributeString("ClassFlag", this.classFlag.ToString("X2"));
            xml.WriteString("\r\n" + this.desc + "\r\n");

            xml.WriteEndElement();
        }

        /// <summary>
        /// Bit 1 of _rus selects rune words, and the level bounds are inclusive. When b is 0 the
        /// class check is skipped. Every bit of runeFlag must also be present in ul: with runeFlag
        /// 0x5, ul 0x7 passes because 0x5&amp;0x7 is 0x5, while ul 0x6 fails because the result is
        /// 0x4. A runeFlag of 0 always passes. The last argument is ignored.
        /// </summary>
        public override bool SetGetVisible(Int32 _rus, Int32 levelmin, Int32 levelmax, Tools.Flags f, Byte b, UInt64 ul, Int32 nouse)
        {
            if ((_rus & 1) == 0 || this.lvlReq > levelmax || this.lvlReq < levelmin)
            {
                this.visible = false;
                return this.visible;
            }

            if (b == 0)
                this.visible = (this.itemFlag & f) != 0 && ((this.runeFlag & ul) == this.runeFlag);
            else
                this.visible = (this.itemFlag & f) != 0 && (this.classFlag & b) != 0 && ((this.runeFlag & ul) == this.runeFlag);

            return this.visible;
        }

        /// <summary>
        /// Returns "" for None or when neither NameOnly nor DescOnly is set. Both parts are added
        /// when both flags are present.
        /// </summary>
        public override string GetText(FilterProperties f)
        {
            string t = "";
            if (f != FilterProperties.None)
            {
                if ((f & FilterProperties.NameOnly) == FilterProperties.NameOnly)
                    t += this.Name + " \r\n";
                if ((f & FilterProperties.DescOnly) == FilterProperties.DescOnly)
                    t += this.desc;
            }
            return t;
        }

    }

    class SetItems : Item
    {
        /// <summary>
        /// The owning set, which may be null. In that case CreateRtf, CreateRtfInfo and GetText
        /// leave out the set's text.
        /// </summary>
        public Set set;
        public String setIndex;
        public Boolean setSelected;
        public String itemName;
        public String itemDesc;
        public String sDesc = "";

        public override void CreateRtf()
        {
            // Turns literal backslash-n sequences in the set name into RTF breaks. Color tokens
            // such as \red; become \cf1 to \cf10, in the order of the header's color table. @"\n"
            // here is a backslash followed by n, not a newline.
            String s = (set == null ? "" : set.name.Replace(@"\n", @"\par ")
                .Replace(@"\red;", @"\cf1 ")
                .Replace(@"\green;", @"\cf2 ")
                .Replace(@"\grey;", @"\cf3 ")
                .Replace(@"\blue;", @"\cf4 ")
                .Replace(@"\gold;", @"\cf5 ")
                .Replace(@"\black;", @"\cf6 ")
                .Replace(@"\orange;", @"\cf7 ")
                .Replace(@"\yellow;", @"\cf8 ")
                .Replace(@"\purple;", @"\cf9 ")
                .Replace(@"\white;", @"\cf10 "));
            // The layout is: bold set name in color 2, a blank line, the entry name, itemName in
            // color 10, desc in color 4, then sDesc in color 2. desc stays null when no DESCB
            // child was read, so this call needs that child or an assigned desc.
            this.rtf = RTFheaher + " \\cf2\\b " + s + @"\par \par " + name.Replace("\r\n", @"\par ") + " \\b0" + @"\par" + @"\cf10 " + itemName
                + @"\par \par" + @"\cf4 " + desc.Replace("\r\n", @"\par ") + @"\par" + @"\cf2 " + sDesc.Replace("\r\n", @"\par ") + RTFend;

        }

        public override void CreateRtfInfo()
        {
            // The "\r\n" after each bonus heading becomes \par through the Replace below. CRLF
            // pairs inside pdesc and fdesc are converted the same way.
            String s = (set == null ? "" : @"\b Partial Set Bonus" + @"\b0" + "\r\n" + set.pdesc + @"\par" + @"\b Full Set Bonus" + @"\b0" + "\r\n" + set.fdesc);
            this.rtfinfo = RTFheaher + @"\cf5\b\ul Item Desc:" + @"\par\par\par" + @"\ul0\b0" + " \\cf10" + @"\ql ";
            // itemDesc supports only the \blue;, \white; and \green; tokens. Any other token stays
            // in the RTF text as written.
            this.rtfinfo = this.rtfinfo + itemDesc.Replace("\r\n", @"\par ").Replace(@"\blue;", @"\cf4 ").Replace(@"\white;", @"\cf10 ").Replace(@"\green;", @"\cf2 ") + @" \b0" + @"\par" + @"\cf5" + @"\qc ";
            this.rtfinfo = this.rtfinfo + s.Replace("\r\n", @"\par ") + RTFend;
        }

        public override String RUS
        {
            get
            {
                return "Set Item";
            }
        }

        public override String Info
        {
            get
            {
                return this.itemName;
            }
        }

        /// <summary>
        /// Returns the cached string, so CreateRtfInfo must run first; before that rtfinfo is null.
        /// RuneWord instead builds a new string on every call.
        /// </summary>
        public override String GetInfoRtf()
        {
            return this.rtfinfo;
        }


        public SetItems()
        {
        }
        /// <summary>
        /// Reads attributes from the ITEM element, then DESCB and DESCS children with the same loop
        /// as Set. sDesc defaults to "", but desc stays null if DESCB is absent.
        /// </summary>
        public SetItems(XmlTextReader xml)
        {
            this.rus = 2;

            this.name = xml.GetAttribute("Name") ?? "";
            this.setIndex = xml.GetAttribute("SetIndex") ?? "";
            this.itemName = xml.GetAttribute("ItemName") ?? "";
            int i;
            this.lvlReq = (Int32.TryParse(xml.GetAttribute("Level"), out i) ? i : 0);

            Tools.Flags.TryParse(xml.GetAttribute("ItemFlag"), out this.itemFlag);
            Byte cf;
            this.classFlag = (Byte.TryParse(xml.GetAttribute("ClassFlag"), System.Globalization.NumberStyles.HexNumber, null, out cf) ? cf : (Byte)0x0);

            this.itemDesc = xml.GetAttribute("ItemDesc") ?? "";

            while (xml.Read() && (xml.NodeType == XmlNodeType.Element || xml.NodeType == XmlNodeType.Whitespace))
            {

                if (xml.LocalName.ToUpperInvariant() == "DESCB")
                {
                    this.desc = xml.ReadString().TrimStart(new char[] { '\r', '\n' }).TrimEnd(new char[] { '\r', '\n' });
                }

                if (xml.LocalName.ToUpperInvariant() == "DESCS")
                {
                    this.sDesc = xml.ReadString().TrimStart(new char[] { '\r', '\n' }).TrimEnd(new char[] { '\r', '\n' });
                }
            }
        }

        public override void ToXML(XmlTextWriter xml)
        {
            xml.WriteStartElement("ITEM");

            xml.WriteAttributeString("Name", this.name);
            xml.WriteAttributeString("SetIndex", this.setIndex);
            xml.WriteAttributeString("ItemName", this.itemName);
            xml.WriteAttributeString("Level", this.lvlReq.ToString());
            xml.WriteAttributeString("ItemFlag", this.itemFlag.ToString());
            xml.WriteAttributeString("ClassFlag", this.classFlag.ToString("X2"));
            xml.WriteAttributeString("ItemDesc", this.itemDesc);
            xml.WriteStartElement("DESCB");
            xml.WriteString("\r\n" + this.desc + "\r\n");
            xml.WriteEndElement();
            xml.WriteStartElement("DESCS");
            xml.WriteString("\r\n" + this.sDesc + "\r\n");
            xml.WriteEndElement();

            xml.WriteEndElement();
        }

        /// <summary>
        /// Bit 4 of _rus selects set items, and the level bounds are inclusive. The entry is hidden
        /// whenever setSelected is false, even if every flag matches. The class check applies only
        /// when b is non-zero, and the ul and gr arguments are ignored.
        /// </summary>
        public override bool SetGetVisible(Int32 _rus, Int32 levelmin, Int32 levelmax, Tools.Flags f, Byte b, UInt64 nouse, Int32 gr)
        {
            if ((_rus & 4) == 0 || this.lvlReq > levelmax || this.lvlReq < levelmin)
            {
                this.visible = false;
                return this.visible;
            }

            if (b == 0)
                this.visible = this.setSelected && ((this.itemFlag & f) != 0);
            else
                this.visible = this.setSelected && ((this.itemFlag & f) != 0) && (this.classFlag & b) != 0;

            return this.visible;
        }

        /// <summary>
        /// SetOnly adds sDesc and, when a set is attached, its partial and full bonus texts.
        /// ItemOnly adds itemName and itemDesc. Sections are added in a fixed order for each flag
        /// present.
        /// </summary>
        public override string GetText(FilterProperties f)
        {
            string t = "";
            if (f != FilterProperties.None)
            {
                if ((f & FilterProperties.NameOnly) == FilterProperties.NameOnly)
                    t += this.Name + " \r\n";
                if ((f & FilterProperties.DescOnly) == FilterProperties.DescOnly)
                    t += this.desc +" \r\n";
                if ((f & FilterProperties.SetOnly) == FilterProperties.SetOnly)
                    t += this.sDesc + "\r\n" + (set == null ? "" : set.pdesc + "\r\n" + set.fdesc + "\r\n");
                if ((f & FilterProperties.ItemOnly) == FilterProperties.ItemOnly)
                    t += this.itemName + " \r\n" + itemDesc;
            }
            return t;
        }
    }

    class Unique : Item
    {
        public String itemName;
        public String itemDesc;
        /// <summary>
        /// Written back as eight hex digits. A negative value round-trips: -1 is written as
        /// FFFFFFFF, and that text is parsed back to -1.
        /// </summary>
        public Int32 grade;

        public override void CreateRtf()
        {
            // Uses the same layout as RuneWord.CreateRtf, with itemName in place of runeName.
            this.rtf = RTFheaher + " \\cf5\\b " + name.Replace("\r\n", @"\par ") + " \\b0" + @"\par" + @"\cf10 " + itemName
                + @"\par \par" + @"\cf4 " + desc.Replace("\r\n", @"\par ") + RTFend;
        }

        public override void CreateRtfInfo()
        {
            this.rtfinfo = RTFheaher + @"\cf5\b\ul Item Desc:" + @"\par\par\par" + @"\ul0\b0" + " \\cf10" + @"\ql ";
            // Replaces only the \blue; and \white; tokens.
            this.rtfinfo = this.rtfinfo + itemDesc.Replace("\r\n", @"\par ").Replace(@"\blue;", @"\cf4 ").Replace(@"\white;", @"\cf10 ") + RTFend;
        }

        public override String RUS
        {
            get
            {
                return "Unique";
            }
        }

        public override String Info
        {
            get
            {
                return this.itemName;
            }
        }

        public override String GetInfoRtf()
        {
            // Builds a new string with no "Item Desc:" heading, so it differs from the rtfinfo
            // that CreateRtfInfo stores.
            return RTFheaher + " \\cf10 " + itemDesc.Replace("\r\n", @"\par ").Replace(@"\blue;", @"\cf4 ").Replace(@"\white;", @"\cf10 ") + RTFend;
        }

        public Unique()
        {
        }
        public Unique(XmlTextReader xml)
        {
            this.rus = 1;

            this.name = xml.GetAttribute("Name") ?? "";
            this.itemName = xml.GetAttribute("ItemName") ?? "";
            Int32 i;
            this.lvlReq = (Int32.TryParse(xml.GetAttribute("Level"), out i) ? i : 0);
            Tools.Flags.TryParse(xml.GetAttribute("ItemFlag"), out this.itemFlag);
            // Grade is parsed as hex, so "FF" becomes 255. A missing or invalid value becomes 0.
            this.grade = (Int32.TryParse(xml.GetAttribute("Grade"), System.Globalization.NumberStyles.HexNumber, null, out i) ? i : 0);
            Byte cf;
            this.classFlag = (Byte.TryParse(xml.GetAttribute("ClassFlag"), System.Globalization.NumberStyles.HexNumber, null, out cf) ? cf : (Byte)0x0);

            this.itemDesc = xml.GetAttribute("ItemDesc") ?? "";
            this.desc = xml.ReadString().TrimStart(new char[] { '\r', '\n' }).TrimEnd(new char[] { '\r', '\n' });
        }
        public override void ToXML(XmlTextWriter xml)
        {
            xml.WriteStartElement("ITEM");
            xml.WriteAttributeString("Name", this.name);
            xml.WriteAttributeString("ItemName", this.itemName);
            xml.WriteAttributeString("Level", this.lvlReq.ToString());
            xml.WriteAttributeString("Grade", this.grade.ToString("X8"));
            xml.WriteAttributeString("ItemFlag", this.itemFlag.ToString());
            xml.WriteAttributeString("ClassFlag", this.classFlag.ToString("X2"));
            xml.WriteAttributeString("ItemDesc", this.itemDesc);
            xml.WriteString("\r\n" + this.desc + "\r\n");

            xml.WriteEndElement();
        }

        /// <summary>
        /// Bit 2 of _rus selects uniques, and the level bounds are inclusive. Every bit of grade
        /// must be in gr: grade 0x3 passes with gr 0x7, but with gr 0x5 the result is 0x1 and the
        /// entry is hidden. A grade of 0 always passes, and ul is ignored.
        /// </summary>
        public override bool SetGetVisible(Int32 _rus, Int32 levelmin, Int32 levelmax, Tools.Flags f, Byte b, UInt64 nouse, Int32 gr)
        {
            if ((_rus & 2) == 0 || this.lvlReq > levelmax || this.lvlReq < levelmin)
            {
                this.visible = false;
                return this.visible;
            }
            if (b == 0)
                this.visible = ((this.itemFlag & f) != 0) && ((this.grade & gr) == this.grade);
            else
                this.visible = ((this.itemFlag & f) != 0) && (this.classFlag & b) != 0 && ((this.grade & gr) == this.grade);

            return this.visible;
        }

        /// <summary>
        /// Like SetItems.GetText without the set section. NameOnly, DescOnly and ItemOnly each add
        /// their part.
        /// </summary>
        public override string GetText(FilterProperties f)
        {
            string t = "";
            if (f != FilterProperties.None)
            {
                if ((f & FilterProperties.NameOnly) == FilterProperties.NameOnly)
                    t += this.Name + " \r\n";
                if ((f & FilterProperties.DescOnly) == FilterProperties.DescOnly)
                    t += this.desc + " \r\n";
                if ((f & FilterProperties.ItemOnly) == FilterProperties.ItemOnly)
                    t += this.itemName + " \r\n" + itemDesc;
            }
            return t;
        }
    }
}
