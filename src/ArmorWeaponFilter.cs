/*
 * Loads item definitions from three tab-separated text files into a lookup keyed by item code, and
 * provides a filter that matches items whose description shows an enhanced-damage value in a
 * numeric range. ItemTable reads the weapons, armor and misc files in that order. For each file it
 * maps the header names to column positions and turns every usable row into an ItemItem, resolving
 * the display name through the Tbl string table when a matching key exists. EnhancedDamageFilter
 * turns its min and max bounds into a regular expression once, at construction, then tests each
 * item's description text against it and stores the result on the item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

namespace MedianRSU
{
    /// <summary>
    /// Both constructors fill table through CreateTable, so a constructed instance either has a
    /// table or the constructor threw.
    /// </summary>
    class ItemTable
    {
        /// <summary>
        /// Keyed by the code column. When two rows, even from different files, share a code, the
        /// later row replaces the earlier one, so misc.txt entries win over armor.txt and
        /// weapons.txt.
        /// </summary>
        public Dictionary<string,ItemItem> table;
        /// <summary>
        /// Each member's numeric value is the slot in the header array that stores that column's
        /// position in the current file. Column order can differ between files, so every lookup
        /// goes through these slots.
        /// </summary>
        enum ColNames
        {
            code,
            type,
            type2,
            namestr,
            skipname,
            levelreq,
            hasinv,
            gemsockets,
            invwidth,
            invheight,
            gemapplytype,
            minac,
            maxac,
            block,
            durability,
            reqstr,
            nodurability,
            mindam,
            maxdam,
            strbonus,
            dexbonus,
            speed,
            normcode, //override nest
            ubercode, //
            ultracode, //
            _2handmindam,
            _2handmaxdam,
            minmisdam,
            maxmisdam,
            _1or2handed,
            _2handed,
            rangeadder,
            reqdex,
            minstack,
            maxstack,
            stackable,
            mindam2, //'Hellfire Torch'
            maxdam2,
            /// <summary>
            /// Not a column: as the last member, its value equals the number of columns above it
            /// and sizes the header array.
            /// </summary>
            Length
        }

        /// <summary>
        /// Reads weapons.txt, armor.txt and misc.txt from the process's current working directory.
        /// </summary>
        public ItemTable(Tbl tbl)
        {
            string path = System.IO.Directory.GetCurrentDirectory();
            CreateTable(Path.Combine(path, @"weapons.txt"), Path.Combine(path, @"armor.txt"), Path.Combine(path, @"misc.txt"), tbl);
        }
        public ItemTable(string wtxt, string atxt, string mtxt, Tbl tbl)
        {
            CreateTable(wtxt,atxt,mtxt, tbl);
        }
        /// <summary>
        /// Requires all three files to exist before opening any. Sub-tables are read in the fixed
        /// order weapons (0), armor (1), misc (2), which sets each item's fromfile tag and decides
        /// which row wins on duplicate codes.
        /// </summary>
        public void CreateTable(string wtxt, string atxt, string mtxt, Tbl tbl)
        {
            FileInfo fi1 = new FileInfo(wtxt);
            FileInfo fi2 = new FileInfo(atxt);
            FileInfo fi3 = new FileInfo(mtxt);
            if (fi1.Exists && fi2.Exists && fi3.Exists)
            {
                StreamReader sr1 = new StreamReader(fi1.OpenRead());
                StreamReader sr2 = new StreamReader(fi2.OpenRead());
                StreamReader sr3 = new StreamReader(fi3.OpenRead());
                try
                {
                    // A fresh dictionary on each call, so calling CreateTable again discards
                    // earlier items instead of merging. If a header check throws partway, the
                    // table keeps only the files read before it.
                    table = new Dictionary<string, ItemItem>();
                    CreateAddSubTable(sr1, tbl, 0);
                    CreateAddSubTable(sr2, tbl, 1);
                    CreateAddSubTable(sr3, tbl, 2);
                }
                finally
                {
                    // Runs even when a header is rejected, so all three readers are closed either
                    // way.
                    sr1.Close();
                    sr2.Close();
                    sr3.Close();
                }
            }
            else
                throw new System.IO.FileNotFoundException("Missing file: weapons.txt,armor.txt,misc.txt");
        }

        /// <summary>
        /// Reads the header line to locate columns, then turns each data row into a new ItemItem
        /// tagged with fromfile. Columns absent from the header leave their fields at the defaults
        /// chosen below.
        /// </summary>
        private void CreateAddSubTable(StreamReader srTxt, Tbl tbl, int fromfile)
        {
            int[] header = new int[(int)ColNames.Length]; //Item (weapon or armor) number of columns and 
            //key string to column number hash that may vary between patches
            for (int i = 0; i < header.Length; i++) { header[i] = -1; }
            // Highest column index the rows must reach; it bounds both the split count and the
            // short-row check.
            int maxreqf = 0;
            string ds;
            char[] delim = { '\t' };
            // The first line is the header. Names are compared trimmed and lower-cased, and
            // unknown names are ignored. A repeated name keeps its last index, except for mindam
            // and maxdam.
            string[] rs = srTxt.ReadLine().Split(delim);
            for (int i = 0; i < rs.Length; i++) 
            {
                switch (rs[i].ToLower().Trim()) {
                    case "code": header[(int)ColNames.code] = i; break;
                    case "type": header[(int)ColNames.type] = i; break;
                    case "type2": header[(int)ColNames.type2] = i; break;
                    case "namestr": header[(int)ColNames.namestr] = i; break;
                    case "skipname": header[(int)ColNames.skipname] = i; break;
                    case "levelreq": header[(int)ColNames.levelreq] = i; break;
                    case "hasinv": header[(int)ColNames.hasinv] = i; break;
                    case "gemsockets": header[(int)ColNames.gemsockets] = i; break;
                    case "invwidth": header[(int)ColNames.invwidth] = i; break;
                    case "invheight": header[(int)ColNames.invheight] = i; break;
                    case "gemapplytype": header[(int)ColNames.gemapplytype] = i; break;
                    case "minac": header[(int)ColNames.minac] = i; break;
                    case "maxac": header[(int)ColNames.maxac] = i; break;
                    case "block": header[(int)ColNames.block] = i; break;
                    case "durability": header[(int)ColNames.durability] = i; break;
                    case "reqstr": header[(int)ColNames.reqstr] = i; break;
                    case "nodurability": header[(int)ColNames.nodurability] = i; break;
                    // The first mindam column found stays in the mindam slot, while mindam2 is
                    // overwritten each time and ends at the last one. With a single mindam column,
                    // both slots hold the same index. maxdam works the same way.
                    case "mindam":
                        header[(int)ColNames.mindam] = header[(int)ColNames.mindam] >= 0 ?
                            header[(int)ColNames.mindam] : i;
                        header[(int)ColNames.mindam2] = i; break;
                    case "maxdam":
                        header[(int)ColNames.maxdam] = header[(int)ColNames.maxdam] >= 0 ?
                            header[(int)ColNames.maxdam] : i;
                        header[(int)ColNames.maxdam2] = i; break;
                    case "strbonus": header[(int)ColNames.strbonus] = i; break;
                    case "dexbonus": header[(int)ColNames.dexbonus] = i; break;
                    case "speed": header[(int)ColNames.speed] = i; break;
                    case "normcode": header[(int)ColNames.normcode] = i; break;
                    case "ubercode": header[(int)ColNames.ubercode] = i; break;
                    case "ultracode": header[(int)ColNames.ultracode] = i; break;
                    case "2handmindam": header[(int)ColNames._2handmindam] = i; break;
                    case "2handmaxdam": header[(int)ColNames._2handmaxdam] = i; break;
                    case "minmisdam": header[(int)ColNames.minmisdam] = i; break;
                    case "maxmisdam": header[(int)ColNames.maxmisdam] = i; break;
                    case "1or2handed": header[(int)ColNames._1or2handed] = i; break;
                    case "2handed": header[(int)ColNames._2handed] = i; break;
                    case "rangeadder": header[(int)ColNames.rangeadder] = i; break;
                    case "reqdex": header[(int)ColNames.reqdex] = i; break;
                    case "minstack": header[(int)ColNames.minstack] = i; break;
                    case "maxstack": header[(int)ColNames.maxstack] = i; break;
                    case "stackable": header[(int)ColNames.stackable] = i; break;
                }
            }
            int reqf = 0;
            // reqf counts the slots that were found, including mindam2 and maxdam2, so one mindam
            // column adds two to the count.
            for (int i = 0; i < header.Length; i++)
            { 
                maxreqf = Math.Max(maxreqf, header[i]);
                if (header[i] >=0) reqf++;
            }
            // A file is rejected when too few known columns were found: fewer than 29 for weapons,
            // 23 for armor or 11 for misc. Only the count is checked, not which columns are
            // present.
            if (reqf < 29 && fromfile == 0 || reqf < 23 && fromfile == 1||reqf < 11 && fromfile == 2)
            {
                switch (fromfile) {
                    case 0:
                        throw new System.ApplicationException("Header of weapon.txt not found or invalid");
                    case 1:
                        throw new System.ApplicationException("Header of armor.txt not found or invalid");
                    case 2:
                        throw new System.ApplicationException("Header of misc.txt not found or invalid");
                    default: 
                        throw new System.ApplicationException("Header of unknown not found or invalid");
                }
            }
            while ( (ds = srTxt.ReadLine()) != null)
            {
                // Splitting into at most maxreqf + 2 pieces leaves everything past the last needed
                // column in one final piece. For example, with maxreqf 40 a row yields up to 42
                // pieces, and a row with only 40 fields is skipped below because index 40 is
                // missing.
                rs = ds.Split(delim, maxreqf + 2);
                if (rs.Length <= maxreqf) continue;
                // Rows with an empty code are skipped, so no item is stored under an empty key.
                if (rs[header[(int)ColNames.code]] == "") continue;
                string key = header[(int)ColNames.code]>=0 ? rs[header[(int)ColNames.code]] : "";
                // Assigning by index replaces any earlier item with the same code instead of
                // throwing as Add would.
                table[key] = new ItemItem();
                table[key].code = key;
                table[key].type = header[(int)ColNames.type] >= 0 ? rs[header[(int)ColNames.type]] : "";
                table[key].type2 = header[(int)ColNames.type2] >= 0 ? rs[header[(int)ColNames.type2]] : "";
                table[key].normcode = header[(int)ColNames.normcode] >= 0 ? rs[header[(int)ColNames.normcode]] : "";
                table[key].ubercode = header[(int)ColNames.ubercode] >= 0 ? rs[header[(int)ColNames.ubercode]] : "";
                table[key].ultracode = header[(int)ColNames.ultracode] >= 0 ? rs[header[(int)ColNames.ultracode]] : "";
                // The raw namestr cell is used as a key into tbl.table. When found, the looked-up
                // string is stored; otherwise the raw cell text itself is stored.
                table[key].namestr = header[(int)ColNames.namestr] >= 0 ? 
                    (tbl.table.ContainsKey(rs[header[(int)ColNames.namestr]]) ? 
                    tbl.table[rs[header[(int)ColNames.namestr]]] : rs[header[(int)ColNames.namestr]]) : "";
                int tbo;

                // Flag columns are true only when the cell parses as the integer 1. A 0, a 2,
                // text, an empty cell or a missing column all give false.
                table[key].skipname = header[(int)ColNames.skipname] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.skipname]], out tbo) ? tbo == 1 : false : false;
                table[key].hasinv = header[(int)ColNames.hasinv] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.hasinv]], out tbo) ? tbo == 1 : false : false;
                table[key].nodurability = header[(int)ColNames.nodurability] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.nodurability]], out tbo) ? tbo == 1 : false : false;
                table[key]._1or2handed = header[(int)ColNames._1or2handed] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames._1or2handed]], out tbo) ? tbo == 1 : false : false;
                table[key]._2handed = header[(int)ColNames._2handed] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames._2handed]], out tbo) ? tbo == 1 : false : false;
                table[key].stackable = header[(int)ColNames.stackable] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.stackable]], out tbo) ? tbo == 1 : false : false;

                // Numeric columns fall back to 0 both when the column is missing and when the cell
                // is empty or not an integer.
                table[key].levelreq = header[(int)ColNames.levelreq] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.levelreq]], out tbo) ? tbo : 0 : 0;
                // Unlike the other numbers, gemapplytype tells the two cases apart: -1 when the
                // file has no such column, 0 when the cell is present but not an integer.
                table[key].gemapplytype = header[(int)ColNames.gemapplytype] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.gemapplytype]], out tbo) ? tbo :0 : -1;
                table[key].gemsocket = header[(int)ColNames.gemsockets] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.gemsockets]], out tbo) ? tbo : 0 : 0;
                table[key].invheight = header[(int)ColNames.invheight] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.invheight]], out tbo) ? tbo : 0 : 0;
                table[key].invwidth = header[(int)ColNames.invwidth] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.invwidth]], out tbo) ? tbo : 0 : 0;
                table[key].minac = header[(int)ColNames.minac] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.minac]], out tbo) ? tbo : 0 : 0;
                table[key].maxac = header[(int)ColNames.maxac] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.maxac]], out tbo) ? tbo : 0 : 0;
                table[key].block = header[(int)ColNames.block] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.block]], out tbo) ? tbo : 0 : 0;
                table[key].reqstr = header[(int)ColNames.reqstr] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.reqstr]], out tbo) ? tbo : 0 : 0;
                table[key].reqdex = header[(int)ColNames.reqdex] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.reqdex]], out tbo) ? tbo : 0 : 0;
                table[key].durability = header[(int)ColNames.durability] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.durability]], out tbo) ? tbo : 0 : 0;
                table[key].mindam = header[(int)ColNames.mindam] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.mindam]], out tbo) ? tbo : 0 : 0;
                table[key].maxdam = header[(int)ColNames.maxdam] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.maxdam]], out tbo) ? tbo : 0 : 0;
                table[key].strbonus = header[(int)ColNames.strbonus] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.strbonus]], out tbo) ? tbo : 0 : 0;
                table[key].dexbonus = header[(int)ColNames.dexbonus] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.dexbonus]], out tbo) ? tbo : 0 : 0;
                table[key].speed = header[(int)ColNames.speed] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.speed]], out tbo) ? tbo : 0 : 0;
                table[key]._2handmindam = header[(int)ColNames._2handmindam] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames._2handmindam]], out tbo) ? tbo : 0 : 0;
                table[key]._2handmaxdam = header[(int)ColNames._2handmaxdam] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames._2handmaxdam]], out tbo) ? tbo : 0 : 0;
                table[key].minmisdam = header[(int)ColNames.minmisdam] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.minmisdam]], out tbo) ? tbo : 0 : 0;
                table[key].maxmisdam = header[(int)ColNames.maxmisdam] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.maxmisdam]], out tbo) ? tbo : 0 : 0;
                table[key].rangeadder = header[(int)ColNames.rangeadder] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.rangeadder]], out tbo) ? tbo : 0 : 0;
                table[key].minstack = header[(int)ColNames.minstack] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.minstack]], out tbo) ? tbo : 0 : 0;
                table[key].maxstack = header[(int)ColNames.maxstack] >= 0 ?
                    int.TryParse(rs[header[(int)ColNames.maxstack]], out tbo) ? tbo : 0 : 0;
                // Records the source file (0 weapons, 1 armor, 2 misc), matching the order
                // CreateTable passes them.
                table[key].fromfile = fromfile;
            }
        }
    }


    /// <summary>
    /// One row of an item file with each cell already parsed, filled field by field in
    /// CreateAddSubTable.
    /// </summary>
    class ItemItem
    {
        public string code;
        public string type;
        public string type2;
        public string namestr;
        public bool skipname;
        public int levelreq;
        public bool hasinv;
        public int gemsocket;
        public int invwidth;
        public int invheight;
        /// <summary>
        /// -1 means the source file had no gemapplytype column.
        /// </summary>
        public int gemapplytype;
        public int minac;
        public int maxac;
        public int block;
        public int durability;
        public int reqstr;
        public bool nodurability;
        public int mindam;
        public int maxdam;
        public int strbonus;
        public int dexbonus;
        public int speed;
        public string normcode;
        public string ubercode;
        public string ultracode;
        public int _2handmindam;
        public int _2handmaxdam;
        public int minmisdam;
        public int maxmisdam;
        public bool _1or2handed;
        public bool _2handed;
        public int rangeadder;
        public int reqdex;
        public int minstack;
        public int maxstack;
        public bool stackable;
        /// <summary>
        /// 0, 1 or 2 for the weapons, armor or misc file the row came from.
        /// </summary>
        public int fromfile;
        /// <summary>
        /// For item.txt filtering
        /// </summary>
        public int bootshieldother;
    }

    /// <summary>
    /// Matches ED:minDamagePercent <= x <= maxDamagePercent AZ:all.Added_PropertiesUnsorted
    /// This will do full match against AZ:all.Added_PropertiesUnsorted.
    /// </summary>
    class EnhancedDamageFilter : Filter
    {
        /// <summary>
        /// Inclusive bounds shown by ToString; a max below min is treated by CreateRegex as no
        /// upper bound.
        /// </summary>
        public int min;
        public int max;
        /// <summary>
        /// Built once in the constructor; changing min or max afterwards does not rebuild it.
        /// </summary>
        private Regex regex;
        public EnhancedDamageFilter(FilterProperties f, int min, int max)
        {
            properties = f & FilterProperties.AllDesc; //only Desc can be 0000-99999
            this.min = min;
            this.max = max;
            CreateRegex();
        }
        /// <summary>
        /// Builds number alternatives that accept exactly the whole numbers in range, by comparing
        /// the five-digit zero-padded forms of both bounds digit by digit.
        /// </summary>
        private void CreateRegex()
        {
            // max < min means at least min: the range from min up to 99999, the five-digit bound
            // that the range code below assumes.
            int top = max < min ? 99999 : max;
            // Equal bounds need no digit analysis; the pattern simply requires that number.
            if (top == min)
            { // = min
                string ed = "" + min;
                // On some line, the first digit run must be the number itself followed by a
                // non-digit. An optional second number must be the same, and only non-digits may
                // follow before Enhanced Damage. Because \D* cannot skip digits, 15 fails a
                // pattern for 5, and 50 fails because \D+? needs a non-digit right after the 5.
                regex = new System.Text.RegularExpressions.Regex(
                      @"^\D*("+ed+@")\D+?("+ed+@")?\D*?Enhanced\s*Damage"
                + "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            else
            {
                // Both bounds are handled as five digits. For min 10 and max 50 they become 00010
                // and 00050, which share 000 and first differ at position 3.
                string minstr = min.ToString().PadLeft(5,'0');
                string maxstr = top.ToString().PadLeft(5, '0');
                int[] minarr = new int[5]; int[] maxarr = new int[5];
                for (int k = 0; k < 5; k++)
                {
                    minarr[k] = int.Parse("" + minstr[k]);
                    maxarr[k] = int.Parse("" + maxstr[k]);
                }

                // Collects the leading digits both bounds share. Since the bounds differ at some
                // place, the loop stops before index 5.
                int i = 0;
                string one = "";
                for (; minarr[i] == maxarr[i] && i < 5; i++)
                {
                    one+= minarr[i];
                }
                // The padding zeros are stripped because the description shows numbers without
                // padding. While no shared non-zero digit comes first, a 0 is still padding.
                one = one.TrimStart('0') + "(";
                // padding is true when every shared digit was 0, meaning position i is still
                // inside the padding zeros.
                bool padding = one == "(";
                if (i < 5)
                {
                    // fewd matches any digits in the places after position i, for the whole-block
                    // alternatives.
                    string fewd = ((5 - i - 1) > 0) ? @"\d{" + (5 - i - 1) + "}" : "";
                    // A 0 at position i that is still padding is dropped, so the low alternatives
                    // do not start with a 0 the description never shows.
                    string minch = minarr[i] == 0 && padding ? "" : "" + minarr[i];
                    // The low part covers min up to min's digit at i followed by all 9s. The high
                    // part covers max's digit at i followed by zeros, up to top.
                    one += T9(minch, minarr, i + 1, padding);
                    one += "|" + F0("" + maxarr[i], maxarr, i + 1);
                    // Digits strictly between the two at position i accept any trailing digits; a
                    // gap of one needs no middle part.
                    if (maxarr[i] > minarr[i] + 2)
                    {
                        one += "|[" + (minarr[i] + 1) + "-" + (maxarr[i] - 1) + "]" + fewd;
                    }
                    if(maxarr[i] == minarr[i] + 2)
                    {
                        one += "|" + (minarr[i] + 1) + fewd;
                    }
                    one += ")";
                }
                // For min 5 and max 200, the group becomes ([1-9]\d{1}|[5-9]|200|1\d{2}), which
                // accepts 10 to 99, 5 to 9, 200 and 100 to 199.
                regex = new System.Text.RegularExpressions.Regex(
                      @"^\D*(" + one + @")\D+?(" + one + @")?\D*?Enhanced\s*Damage"
                    + "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
        }
        /// <summary>Increases. Leading zeros of s are stripped only while they are padding.</summary>
        public string T9(string s, int[] v,int i, bool padding)
        {
            // While the number is still padding, zeros collected in s are removed so no
            // alternative starts with 0.
            if (padding) s = s.TrimStart('0');
            // i is the next position of v to handle. Past the end, s holds the full low bound and
            // is returned as is.
            if (i < v.Length)
            {
                // A 9 cannot be raised, so it only extends the prefix.
                if (v[i] == 9)
                {//99 99
                    return T9(s + "9", v, i + 1, padding);
                }
                else if (v[i] == 8)
                {
                    // The prefix followed by 9 covers every number with a higher digit here, and
                    // the recursion handles keeping 8 and moving on. At the last place, [8-9]
                    // covers both.
                    if (v.Length - i - 1 > 0)
                        return s + "9" + @"\d{" + (v.Length - i - 1) + "}|" + T9(s + "8", v, i + 1, padding);
                    return s + "[8-9]"; //bad case
                }
                else //0-7
                {
                    // For digit d, the prefix, [d+1-9] and any trailing digits cover the higher
                    // values, and the recursion keeps d and moves on. For min 1234 from position
                    // 2, this gives 1[3-9]\d{2}|12[4-9]\d{1}|123[4-9].
                    if (v.Length - i - 1 > 0)
                    {
                        return s + "[" + (v[i] + 1) + "-9]" + @"\d{" + (v.Length - i - 1) + "}" +
                        "|" + T9(s + v[i], v, i + 1, padding);
                    }
                    return s + "[" + v[i] + "-9]"; //alternative
                }
            }
            return s;
        }
        /// <summary>Decreases.</summary>
        public string F0(string s, int[] v, int i)
        {
            // Mirror of T9 for the upper bound: s holds the prefix so far, and each place adds the
            // values below the bound's digit. It is called with a non-zero first digit, so no
            // padding handling is needed.
            if (i < v.Length)
            {
                // A 0 has nothing below it, so only the prefix grows.
                if (v[i] == 0)
                {//00 00
                    return F0(s + "0", v, i + 1);
                }
                else if (v[i] == 1)
                {
                    // The prefix followed by 0 and any trailing digits covers everything below a 1
                    // here.
                    if (v.Length - i - 1 > 0)
                        return s + "0" + @"\d{" + (v.Length - i - 1) + "}|" + F0(s + "1", v, i + 1);
                    return s + "[0-1]"; //bad case
                }
                else //2-9
                {
                    // For digit d, [0-(d-1)] with any trailing digits covers the lower values. At
                    // the last place, [0-d] includes d itself. For 5000 from position 2 every
                    // place is 0, giving just 5000.
                    if (v.Length - i - 1 > 0)
                    {
                        return s + "[0-" + (v[i] - 1) + "]" + @"\d{" + (v.Length - i - 1) + "}" +
                        "|" + F0(s + v[i], v, i + 1);
                    }
                    return s + "[0-" + v[i] + "]"; //alternative
                }
            }
            return s;
        }

        /// <summary>
        /// Tests the description text selected by properties. The result is stored in item.visible
        /// as well as returned, so calling it changes the item.
        /// </summary>
        public override bool GetSetVisible(Item item) // by text desc
        {
            string ds = item.GetText(properties);
            item.visible = (regex.IsMatch(ds));
            return item.visible;
        }
        /// <summary>
        /// Shows the bounds as given, so a max below min appears unchanged even though the regex
        /// treats it as open-ended.
        /// </summary>
        public override string ToString()
        {
            // ED: minDamagePercent <= x <= maxDamagePercent
            return "Enhanced Damage ["+min+"=< x =<"+max+"] [" + properties + "]";
        }
    }
}
