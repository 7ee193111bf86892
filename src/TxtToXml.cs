/*
 * Turns parsed game data tables into one data.xml file listing runes, runewords, unique items, set
 * items, sets and skills. Transform is the driver: it reads optional level bounds from
 * settings.xml, gives each distinct rune code a bit flag and a tier, walks the item type tree once
 * per runeword to find the allowed item types per socket slot, and builds unique and set item
 * records before writing every section. Property text comes from GetDesc, which expands property
 * codes into stat lines, merges and groups them and formats each through FormatStat. GetDesc also
 * writes percent and flat bonuses into the ItemDesc it is given, so base-stat lines must be built
 * after it runs. Color tags are removed by splitting text on the color array and joining the
 * pieces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace MedianRSU
{
    /// <summary>
    /// Owns one instance of each table, all built in the constructor. Transform and the description
    /// helpers only read them, apart from the item type marks that Transform sets and clears for
    /// each runeword.
    /// </summary>
    class TxtToXml
    {

        /// <summary>
        /// Shared string table handed to most other tables. GetDesc and FormatStat look up display
        /// templates in tbl.table by key and fall back to fixed English text when the key is
        /// missing.
        /// </summary>
        public Tbl tbl;
        public ItemTypeTable itemTypeTable;
        public ItemTable itemTable;
        public ItemTypeList itemTypeList;
        public CharStatsTable charStatsTable;
        public GemsTable gemTable;
        public RunesTable runeTable;
        public SkillsTable skillsTable;
        public MonStatsTable monstatsTable;
        public MonTypeTable monTypeTable;
        public UniqueItemsTable uniqueTable;
        public SetItemsTable setTable;
        public SetTable setsTable;
        public PropertiesTable propertiesTable;
        public ItemStatCostTable iscTable;

        /// <summary>
        /// Pairs of a backslash color tag and its in-game code. The array is used as a separator
        /// list: String.Concat over Split(color, ...) drops every occurrence of either form and
        /// keeps the text between them. Descriptions are stripped this way, while the itemDesc stat
        /// lines built in Transform keep the \blue;, \white; and \green; tags they add.
        /// </summary>
        public string[] color = {
                "\\red;", "ÿc1",
                "\\green;", "ÿc2",
                "\\grey;", "ÿc0",
                "\\blue;", "ÿc3",
                "\\gold;", "ÿc4",
                "\\dgrey;", "ÿc5",
                "\\black;", "ÿc6",
                "\\tan;", "ÿc7",
                "\\orange;", "ÿc8",
                "\\yellow;", "ÿc9",
                "\\dgreen;", "ÿc:",
                "\\purple;", "ÿc;",
                "\\white;", "ÿc/",
            };

        /// <summary>
        /// Placeholders used to split a tbl template into the fixed pieces around its numbers. With
        /// a count limit of n, Split returns at most n pieces, so a template such as "Adds %d-%d
        /// damage" yields "Adds ", "-" and " damage", and the code then interleaves its values
        /// between them.
        /// </summary>
        private string[] sep = { "%d", "%s" };

        /// <summary>
        /// Builds every table. tbl comes first because most constructors receive it, and
        /// itemTypeList is built after itemTable and itemTypeTable because it takes both. The gems
        /// and properties tables take no arguments.
        /// </summary>
        public TxtToXml()
        {
            tbl = new Tbl();
            itemTypeTable = new ItemTypeTable(tbl);
            itemTable = new ItemTable(tbl);
            itemTypeList = new ItemTypeList(itemTable, itemTypeTable);
            charStatsTable = new CharStatsTable(tbl);
            gemTable = new GemsTable();
            runeTable = new RunesTable(tbl);
            skillsTable = new SkillsTable(tbl);
            monstatsTable = new MonStatsTable(tbl);
            monTypeTable = new MonTypeTable(tbl);
            uniqueTable = new UniqueItemsTable(tbl);
            setTable = new SetItemsTable(tbl);
            setsTable = new SetTable(tbl);
            propertiesTable = new PropertiesTable();
            iscTable = new ItemStatCostTable(tbl);
       }

       /// <summary>
       /// Returns a new list of the item types for which ItemType.SHasNoChildren holds. The list is
       /// empty when none match, and changing it does not change itemTypeList.list.
       /// </summary>
       public List<ItemType> NoChildren()
       {
           return itemTypeList.list.FindAll(ItemType.SHasNoChildren);
       }

       /// <summary>
       /// Runs the whole conversion in one pass: settings, runes, runewords, uniques, sets, set
       /// items, then the XML output. It overwrites data.xml on each call. An exception from
       /// reading settings or from building records leaves Transform before any output file is
       /// opened, because the writer is created only at the end.
       /// </summary>
       public void Transform()
       {
            // Runes by code. The dictionary is filled once and read both when building runewords
            // and when writing the RUNES section.
            Dictionary<string, Rune> rs = new Dictionary<string, Rune>();
            // Runewords and uniques together. The rus field of each entry tells which XML section
            // it belongs in.
            List<Item> items = new List<Item>();
            // Sets by set index. The dictionary links set items to their set and feeds the SETS
            // section.
            Dictionary<string, Set> setItms = new Dictionary<string, Set>();
            Rune runeLocal;
            RuneWord runeword;
            SetItems setItm;
            Unique unique;
            Set set;



            // Level bounds with defaults, both overridable from settings.xml. maxlvl sets the tier
            // thresholds for runes.
            int minlvl = 0;
            int maxlvl = 120;

            // settings.xml is looked up relative to the process working directory. When the file
            // is absent the defaults stay.
            FileInfo settings = new FileInfo("settings.xml");

            if (settings.Exists)
            {
                StreamReader sr = new StreamReader(settings.OpenRead());
                try
                {
                    XmlTextReader xtr = new XmlTextReader(sr);
                    // With no resolver, external references such as a DTD are not fetched while
                    // reading.
                    xtr.XmlResolver = null;

                    while (xtr.Read())
                    {
                        // Only the first element named LEVEL, in any letter case, is read, and the
                        // break stops the scan there. An attribute that is missing or not an
                        // integer leaves that bound at its previous value, so MaxLvl="abc" keeps
                        // 120.
                        if (xtr.NodeType == XmlNodeType.Element && xtr.LocalName.ToUpperInvariant() == "LEVEL")
                        {
                            int lvl;
                            minlvl = int.TryParse(xtr.GetAttribute("MinLvl"), out lvl) ? lvl : minlvl;
                            maxlvl = int.TryParse(xtr.GetAttribute("MaxLvl"), out lvl) ? lvl : maxlvl;
                            break;
                        }
                    }
                }
                finally
                {
                    // Closing in finally releases the file even when the XML is malformed and the
                    // reader throws. The exception still leaves Transform.
                    sr.Close();
                }
            }

            // Collects each distinct non-empty rune code used by any runeword into a list kept
            // sorted. Codes therefore get their flags in sorted order, not in table order.
            List<string> list = new List<string>();
            int index;
            foreach (RunesItem ri in runeTable.list)
            {
                foreach (string str in ri.rune)
                {
                    if (str != "")
                    {
                        // BinarySearch returns the bitwise complement of the insertion point when
                        // the code is absent. Inserting at ~index keeps the list sorted, and a
                        // code already present is skipped. For example, codes r03, r01, r03 give
                        // [r01, r03].
                        index = list.BinarySearch(str);
                        if (index < 0)
                        {
                            list.Insert(~index, str);
                        }
                    }
                }
            }

            // Each code gets one bit of a 64-bit mask in list order: the first gets 1, the second
            // 2, the third 4. Shifting past the top bit leaves 0, so only the first 64 codes get
            // distinct non-zero flags.
            UInt64 mask = 1;
            foreach (String s in list)
            {
                runeLocal = new Rune();
                runeLocal.code = s;
                runeLocal.flag = mask;
                mask <<= 1;
                if (itemTable.table.ContainsKey(s))
                {
                    // The name comes from the item table with color tags and codes removed. The
                    // level requirement also comes from there and decides the tier below.
                    runeLocal.name = String.Concat(itemTable.table[s].namestr.Split(color, StringSplitOptions.None));
                    runeLocal.lvlReq = itemTable.table[s].levelreq;
                }

                if (gemTable.table.ContainsKey(s))
                {
                    // Gem data adds the rune's letter and one description per socket slot. The
                    // descriptions are built from the weapon (w), armor (h) and shield (s) mod
                    // columns through the three-argument GetDesc, so no item base stats are
                    // involved.
                    runeLocal.namestr = gemTable.table[s].letter;
                    runeLocal.weaponDesc = GetDesc(gemTable.table[s].modcodew, gemTable.table[s].modparaw, gemTable.table[s].modargw);
                    runeLocal.armorDesc = GetDesc(gemTable.table[s].modcodeh, gemTable.table[s].modparah, gemTable.table[s].modargh);
                    runeLocal.shieldDesc = GetDesc(gemTable.table[s].modcodes, gemTable.table[s].modparas, gemTable.table[s].modargs);
                }

                // Only names containing "rune" in any case get a tier from 1 to 4, by which
                // quarter of maxlvl the level requirement falls in. With maxlvl 120 the bounds are
                // 30, 60 and 90 after integer division, so level 45 gives tier 2 and level 95
                // gives tier 4. A requirement above maxlvl matches no branch and leaves tiers
                // unset here; every other name gets 0.
                if (runeLocal.name.IndexOf("rune", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    if (runeLocal.lvlReq < maxlvl / 4)
                    {
                        runeLocal.tiers = 1;
                    }
                    else if (maxlvl / 4 <= runeLocal.lvlReq && runeLocal.lvlReq < maxlvl / 2)
                    {
                        runeLocal.tiers = 2;
                    }
                    else if (maxlvl / 2 <= runeLocal.lvlReq && runeLocal.lvlReq < maxlvl * 3 / 4)
                    {
                        runeLocal.tiers = 3;
                    }
                    else if (maxlvl * 3 / 4 <= runeLocal.lvlReq && runeLocal.lvlReq < maxlvl + 1)
                    {
                        runeLocal.tiers = 4;
                    }
                }

                else
                {
                    runeLocal.tiers = 0;
                }

                // The code list is distinct, so each code is stored once.
                rs[s] = runeLocal;
            }



            // For each runeword the item type tree is marked, read and then reset, so the marks
            // never carry from one runeword to the next.
            foreach (RunesItem ri in runeTable.list)
            {
                foreach (string str in ri.itype)
                {
                    // Included types are marked first and excluded types are unmarked after.
                    // Anything UnCheckRecursive clears therefore stays cleared, even when an
                    // included type covered it. Codes not in itemTypeList.table are ignored.
                    if (itemTypeList.table.ContainsKey(str))
                    {
                        itemTypeList.table[str].CheckRecursive();
                    }
                }
                foreach (string str in ri.etype)
                {
                    if (itemTypeList.table.ContainsKey(str))
                    {
                        itemTypeList.table[str].UnCheckRecursive();
                    }
                }
                // Applied to every type after both passes, so it sees the final include and
                // exclude marks.
                itemTypeList.list.ForEach(ItemType.UnCheckUpIfMultiGem);

                // Index 0 collects weapon socket types, 1 armor and 2 shield, matching the
                // GemSocketWeapon, GemSocketArmor and GemSocketShield tests below. iTypeAllowed[i]
                // stays null when no type qualifies for slot i, and then no runeword entry is made
                // for that slot.
                byte[] bs = new byte[3];
                Tools.Flags[] bms = new Tools.Flags[3];
                string[] iTypeAllowed = new string[3];
                foreach (ItemType t in itemTypeList.list)
                {
                    if (t.ToVerify)
                    {
                        // Each type flagged ToVerify contributes its first parent, not itself, to
                        // the allowed lists. UnVerifyRecursiveLook is called on that parent before
                        // its flags are read.
                        ItemType parent = t.FirstParent();
                        parent.UnVerifyRecursiveLook();

                        if (parent.ClassCode != "" && parent.parent[0] != null)
                        {
                            foreach (ItemType it in parent.parent[0].children)
                            {
                                if (it.ClassCode == parent.ClassCode && !it.Check)
                                {
                                    break;
                                }
                            }
                        }
                        else if (parent.ClassCode != "" && parent.parent[1] != null)
                        {
                            foreach (ItemType it in parent.parent[1].children)
                            {
                                if (it.ClassCode == parent.ClassCode && !it.Check)
                                {
                                    break;
                                }
                            }
                        }

                        // A parent can count for several slots at once. Its description joins the
                        // slot's slash list, and its item and class flags are ORed into the slot's
                        // masks. For example, parents "Swords" and "Axes" give "Swords/Axes/".
                        if (parent.GemSocketWeapon)
                        {
                            iTypeAllowed[0] += parent.Desc + "/";
                            bms[0] |= parent.Flag;
                            bs[0] |= parent.ClassFlag;
                        }
                        if (parent.GemSocketArmor)
                        {
                            iTypeAllowed[1] += parent.Desc + "/";
                            bms[1] |= parent.Flag;
                            bs[1] |= parent.ClassFlag;
                        }
                        if (parent.GemSocketShield)
                        {
                            iTypeAllowed[2] += parent.Desc + "/";
                            bms[2] |= parent.Flag;
                            bs[2] |= parent.ClassFlag;
                        }
                    }
                }
                // Check and ToVerify must be cleared on every type before the next runeword.
                // Otherwise the marks from this runeword would leak into the next one's allowed
                // types.
                itemTypeList.list.ForEach(ItemType.SUnCheck);
                itemTypeList.list.ForEach(ItemType.SNotToVerify);

                // One RuneWord is made per slot that got a type. A runeword allowed in weapons and
                // shields therefore appears twice under the same name, each entry with its own
                // flags and its own slot's gem mods.
                for (int i = 0; i < iTypeAllowed.Length; i++)
                {
                    if (iTypeAllowed[i] != null)
                    {
                        runeword = new RuneWord();

                        runeword.name = ri.name;
                        // The trailing slash is cut, so "Swords/Axes/" becomes "Swords/Axes".
                        runeword.iTypeAllowed = iTypeAllowed[i].TrimEnd('/');
                        runeword.itemFlag = bms[i];
                        runeword.classFlag = bs[i];
                        // rus marks the record kind used when writing: 0 is a runeword and 1 a
                        // unique. Set items carry 2 but are written from their own list.
                        runeword.rus = 0;
                        // The runeword's own properties are the starting point, and each rune's
                        // gem mods for the current slot are put in front of them. The three arrays
                        // must stay index-aligned, since GetDesc reads prop[i], param[i], arg[i,
                        // 0] and arg[i, 1] together.
                        string[] code = ri.t1code;
                        string[] par = ri.t1para;
                        int[,] arg = ri.t1arg;


                        // Walks the rune slots in order. Indexing runes and runesCodes by j needs
                        // both arrays to be at least ri.rune.Length long.
                        for (int j = 0; j < ri.rune.Length; j++)
                        {
                            if (rs.ContainsKey(ri.rune[j]))
                            {
                                runeword.runes[j] = rs[ri.rune[j]];
                                // runeFlag ORs together the bit of every rune used, so runes with
                                // flags 1 and 4 give 5. A repeated rune sets the same bit again.
                                runeword.runeFlag |= rs[ri.rune[j]].flag;
                                runeword.runesCodes[j] = rs[ri.rune[j]].code;
                            }

                            if (itemTable.table.ContainsKey(ri.rune[j]))
                            {
                                // The runeword's level requirement is the highest requirement
                                // among its runes. Runes not in the item table do not affect it.
                                runeword.lvlReq = Math.Max(runeword.lvlReq, itemTable.table[ri.rune[j]].levelreq);
                            }

                            if (gemTable.table.ContainsKey(ri.rune[j]))
                            {
                                // runeName is the rune letters joined in slot order. A non-empty
                                // letter also replaces the code in runesCodes for that slot.
                                runeword.runeName += gemTable.table[ri.rune[j]].letter;
                                if (gemTable.table[ri.rune[j]].letter != "")
                                {
                                    runeword.runesCodes[j] = gemTable.table[ri.rune[j]].letter;
                                }

                                // Only the mod columns for the slot being built are added: weapon
                                // for 0, h for 1, shield for 2. Equal stats from several runes are
                                // merged later by GetDesc when their stat and func match. For
                                // summing kinds, two runes each granting +5 therefore show as one
                                // +10 line.
                                if (i == 0)
                                {
                                    code = (string[])Tools.ArrayManip.ConcatenateArrays(gemTable.table[ri.rune[j]].modcodew, code);
                                    par = (string[])Tools.ArrayManip.ConcatenateArrays(gemTable.table[ri.rune[j]].modparaw, par);
                                    arg = (int[,])Tools.ArrayManip.ConcatenateArraysMultipleDim(0, gemTable.table[ri.rune[j]].modargw, arg);
                                }

                                if (i == 1)
                                {
                                    code = (string[])Tools.ArrayManip.ConcatenateArrays(gemTable.table[ri.rune[j]].modcodeh, code);
                                    par = (string[])Tools.ArrayManip.ConcatenateArrays(gemTable.table[ri.rune[j]].modparah, par);
                                    arg = (int[,])Tools.ArrayManip.ConcatenateArraysMultipleDim(0, gemTable.table[ri.rune[j]].modargh, arg);
                                }

                                if (i == 2)
                                {
                                    code = (string[])Tools.ArrayManip.ConcatenateArrays(gemTable.table[ri.rune[j]].modcodes, code);
                                    par = (string[])Tools.ArrayManip.ConcatenateArrays(gemTable.table[ri.rune[j]].modparas, par);
                                    arg = (int[,])Tools.ArrayManip.ConcatenateArraysMultipleDim(0, gemTable.table[ri.rune[j]].modargs, arg);
                                }
                            }
                        }

                        // The three-argument GetDesc uses a throwaway ItemDesc, so runewords get
                        // text only and no base-stat lines.
                        runeword.desc = String.Concat(GetDesc(code, par, arg).Split(color, StringSplitOptions.None));


                        items.Add(runeword);
                    }
                }
            }

            ItemDesc uniqueDesc;

            // Prepares the static stat labels in ItemDesc from tbl. It runs before the unique and
            // set item loops read ItemDesc.itemStats.
            ItemDesc.SetItemStats(tbl);

            // Builds one Unique with a fresh ItemDesc per row, so bonuses from one unique's
            // properties cannot leak into another's base stats.
            foreach (UniqueItemsItem ri in uniqueTable.list)
            {
                unique = new Unique();
                uniqueDesc = new ItemDesc();



                unique.rus = 1;

                unique.lvlReq = ri.levelreq;
                unique.name = ri.index;

                // A unique whose base code is missing from the item table is dropped entirely: it
                // gets no description and is never added to items.
                if (itemTable.table.ContainsKey(ri.code))
                {
                    ItemItem ii = itemTable.table[ri.code];
                    // The inventory cell count caps socket counts in GetDesc's socket case. For a
                    // 2 by 3 base it is 6, so a 4-8 socket property shows as 4-6.
                    uniqueDesc.invcasenbr = ii.invheight * ii.invwidth;

                    // Grade is a single bit picked from a tier tag found in either the base name
                    // or the unique index. Tags are tested in order (1) to (6), then (Sacred), and
                    // the first match wins. (1) gives 1, (3) gives 4, (6) gives 32, (Sacred) gives
                    // 64, and no tag gives 128.
                    if (ii.namestr.Contains("(1)") || ri.index.Contains("(1)"))
                    {
                        unique.grade = 1;
                    }

                    else if (ii.namestr.Contains("(2)") || ri.index.Contains("(2)"))
                    {
                        unique.grade = 2;
                    }

                    else if (ii.namestr.Contains("(3)") || ri.index.Contains("(3)"))
                    {
                        unique.grade = 4;
                    }

                    else if (ii.namestr.Contains("(4)") || ri.index.Contains("(4)"))
                    {
                        unique.grade = 8;
                    }

                    else if (ii.namestr.Contains("(5)") || ri.index.Contains("(5)"))
                    {
                        unique.grade = 16;
                    }
                    else if (ii.namestr.Contains("(6)") || ri.index.Contains("(6)"))
                    {
                        unique.grade = 32;
                    }

                    else if (ii.namestr.Contains("(Sacred)") || ri.index.Contains("(Sacred)"))
                    {
                        unique.grade = 64;
                    }

                    else
                    {
                        unique.grade = 128;
                    }

                    // With skipname the name is left empty and then taken from the type through
                    // SIsCharm. When that yields "Charm", the size is added with width first, as
                    // in "Charm [1 x 3]".
                    unique.itemName = ii.skipname ? "" : ii.namestr;
                    unique.itemFlag = new Tools.Flags(0, 0, 0, 0);
                    unique.classFlag = 0;
                    if (ii.type != "" && itemTypeList.table.ContainsKey(ii.type))
                    {
                        if (unique.itemName == "")
                        {
                            unique.itemName = ItemType.SIsCharm(itemTypeList.table[ii.type]);
                        }
                        if (unique.itemName == "Charm")
                        {
                            unique.itemName += " [" + ii.invwidth + " x " + ii.invheight + "]";
                        }
                        // Flags from type and type2 are ORed together, and a type code missing
                        // from itemTypeList.table adds nothing. Uniques use FlagSelf of the base's
                        // own type, while runewords above use Flag of the parent types.
                        unique.itemFlag |= itemTypeList.table[ii.type].FlagSelf;
                        unique.classFlag |= itemTypeList.table[ii.type].ClassFlag;
                    }
                    if (ii.type2 != "" && itemTypeList.table.ContainsKey(ii.type2))
                    {
                        if (unique.itemName == "")
                        {
                            unique.itemName = ItemType.SIsCharm(itemTypeList.table[ii.type2]);
                        }
                        if (unique.itemName == "Charm")
                        {
                            unique.itemName += " [" + ii.invwidth + " x " + ii.invheight + "]";
                        }
                        unique.itemFlag |= itemTypeList.table[ii.type2].FlagSelf;
                        unique.classFlag |= itemTypeList.table[ii.type2].ClassFlag;
                    }

                    // Column 0 holds the base minimum and column 1 the base maximum of each stat
                    // row. Rows with one fixed value store it in both.
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Def, 0] = ii.minac;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Def, 1] = ii.maxac;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Dmg1, 0] = ii.mindam;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Dmg1, 1] = ii.maxdam;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Dmg2, 0] = ii._2handmindam;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Dmg2, 1] = ii._2handmaxdam;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.DmgT, 0] = ii.minmisdam;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.DmgT, 1] = ii.maxmisdam;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Dur, 0] = ii.durability;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Dur, 1] = ii.durability;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.CtB, 0] = ii.block;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.CtB, 1] = ii.block;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.ReqDex, 0] = ii.reqdex;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.ReqDex, 1] = ii.reqdex;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.ReqStr, 0] = ii.reqstr;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.ReqStr, 1] = ii.reqstr;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.ReqLvl, 0] = ii.levelreq;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.ReqLvl, 1] = ii.levelreq;

                    // Smt is filled from the same one-hand damage values as Dmg1. It is shown only
                    // when bootshieldother is 2.
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Smt, 0] = ii.mindam;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Smt, 1] = ii.maxdam;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Speed, 0] = ii.speed;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Speed, 1] = ii.speed;

                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Stack, 0] = ii.minstack;
                    uniqueDesc.itemStatsNum[(int)ItemDesc.IDesc.Stack, 1] = ii.maxstack;

                    // A row is shown when its range is non-degenerate or its value is non-zero, so
                    // it is hidden only when both ends are 0. The working copy starts with the
                    // base values and a 100 percent multiplier, so with no bonuses the display
                    // formula gives back the base numbers.
                    for (int i = 0; i < uniqueDesc.itemStatsDisp.Length; i++)
                    {
                        uniqueDesc.itemStatsDisp[i] = ((uniqueDesc.itemStatsNum[i, 0] != uniqueDesc.itemStatsNum[i, 1]) || (uniqueDesc.itemStatsNum[i, 0] != 0));
                        uniqueDesc.itemStatsNumNew[i, 0] = uniqueDesc.itemStatsNum[i, 0];
                        uniqueDesc.itemStatsNumNew[i, 1] = uniqueDesc.itemStatsNum[i, 1];
                        uniqueDesc.itemStatsNumNew[i, 2] = 100;
                        uniqueDesc.itemStatsNumNew[i, 3] = 100;
                    }

                    // Unless the base allows both grips, only the damage row matching its grip
                    // stays. A two-handed base hides Dmg1, and any other base hides Dmg2.
                    if (!ii._1or2handed)
                    {
                        if (ii._2handed)
                        {
                            uniqueDesc.itemStatsDisp[(int)ItemDesc.IDesc.Dmg1] = false;
                        }
                        else
                        {
                            uniqueDesc.itemStatsDisp[(int)ItemDesc.IDesc.Dmg2] = false;
                        }
                    }

                    if (ii.bootshieldother != 2)
                    {
                        uniqueDesc.itemStatsDisp[(int)ItemDesc.IDesc.Smt] = false;
                    }

                    if (ii.nodurability)
                    {
                        uniqueDesc.itemStatsDisp[(int)ItemDesc.IDesc.Dur] = false;
                    }

                    if (!ii.stackable)
                    {
                        uniqueDesc.itemStatsDisp[(int)ItemDesc.IDesc.Stack] = false;
                    }

                    // GetDesc must run before the stat loop below. Besides returning the property
                    // text, it adds the unique's percent and flat bonuses into
                    // uniqueDesc.itemStatsNumNew, which the loop reads.
                    unique.desc = String.Concat(GetDesc(ri.prop, ri.par, ri.arg, uniqueDesc).Split(color, StringSplitOptions.None));
                    // The stat block is built line by line and, unlike desc, keeps its color tags.
                    unique.itemDesc = "";
                    string stat;

                    for (int i = 0; i < uniqueDesc.itemStatsDisp.Length; i++)
                    {
                        if (uniqueDesc.itemStatsDisp[i])
                        {
                            // This is the displayed value formula: floor(base * percent / 100) +
                            // flat. Columns 0/1 are the min/max base, 2/3 the low/high percent
                            // (starting at 100), 4/5 the flat amounts of the min end and 6/7 those
                            // of the max end. For example, base 10/20, percent 100/150, [4]=2,
                            // [5]=3, [6]=1, [7]=1 gives num1=12, num2=18, num3=21, num4=31, shown
                            // as "(12-18) To (21-31)".
                            int num1 = (int)Math.Floor((uniqueDesc.itemStatsNumNew[i, 0] * uniqueDesc.itemStatsNumNew[i, 2] / 100.0)) + uniqueDesc.itemStatsNumNew[i, 4];
                            int num2 = (int)Math.Floor((uniqueDesc.itemStatsNumNew[i, 0] * uniqueDesc.itemStatsNumNew[i, 3] / 100.0)) + uniqueDesc.itemStatsNumNew[i, 5];
                            int num3 = (int)Math.Floor((uniqueDesc.itemStatsNumNew[i, 1] * uniqueDesc.itemStatsNumNew[i, 2] / 100.0)) + uniqueDesc.itemStatsNumNew[i, 6];
                            int num4 = (int)Math.Floor((uniqueDesc.itemStatsNumNew[i, 1] * uniqueDesc.itemStatsNumNew[i, 3] / 100.0)) + uniqueDesc.itemStatsNumNew[i, 7];

                            // chk holds the min-end text and chk2 the max-end text. When they end
                            // up equal, only one is written.
                            string chk = "";
                            string chk2 = "";

                            // The averages use double.ToString, which formats with the current
                            // culture, so 16.5 can appear as 16,5 under some locales.
                            double num1s = ((double)num1 + num3) / 2;
                            string num1s2 = num1s.ToString();
                            double num2s = ((double)num2 + num4) / 2;
                            string num2s2 = num2s.ToString();

                            stat = ItemDesc.itemStats[i];

                            // The line is tinted when any computed end differs from the base,
                            // meaning some property changed it. Both min-end values are compared
                            // with the base minimum, and both max-end values with the base
                            // maximum.
                            if (num1 != uniqueDesc.itemStatsNum[i, 0] || num2 != uniqueDesc.itemStatsNum[i, 0] || num3 != uniqueDesc.itemStatsNum[i, 1] || num4 != uniqueDesc.itemStatsNum[i, 1])
                            {
                                stat += "\\blue;";
                            }
                            // An end whose two values match prints as one number, otherwise as a
                            // range. A base of 10-20 with no bonus gives " 10" and " 20", so the
                            // line reads "10 To 20".
                            if (num1 == num2)
                            {
                                chk += " " + num1;
                            }
                            else
                            {
                                chk += " (" + num1 + "-" + num2 + ")";
                            }
                            if (num3 == num4)
                            {
                                chk2 += " " + num3;
                            }
                            else
                            {
                                chk2 += " (" + num3 + "-" + num4 + ")";
                            }

                            if (num2 == num4 && num1 == num2 && num4 == num3)
                            {
                                chk2 = chk;
                            }

                            // Chance to block gets a percent sign on both ends before the
                            // comparison, so equal ends still collapse to one value.
                            if (i == (int)ItemDesc.IDesc.CtB)
                            {
                                chk += "%";
                                chk2 += "%";
                            }

                            if (chk == chk2)
                            {
                                stat += chk;
                            }
                            else
                            {
                                stat += chk + " To" + chk2;
                            }

                            // Rows 1-3 are damage rows. For them the average of each end is
                            // appended, for example (12+21)/2 = 16.5.
                            if (i == (int)ItemDesc.IDesc.Dmg1 || i == (int)ItemDesc.IDesc.Dmg2 || i == (int)ItemDesc.IDesc.DmgT)
                            {
                                if (num1s2 == num2s2)
                                {
                                    stat += " \\white;(" + num1s2 + " Avg)";
                                }
                                else
                                {
                                    stat += " \\white;(" + num1s2 + "-" + num2s2 + " Avg)";
                                }
                            }

                            // The unmodified base is shown after defense only when defense was
                            // changed. A 100-120 base gives " \white;(100-120 Base Def)", and a
                            // fixed base gives one number.
                            if (i == (int)ItemDesc.IDesc.Def && stat.Contains("\\blue;"))
                            {
                                if (uniqueDesc.itemStatsNum[i, 0] == uniqueDesc.itemStatsNum[i, 1])
                                {
                                    stat += " \\white;(" + uniqueDesc.itemStatsNum[i, 0] + " Base Def)";
                                }
                                else
                                {
                                    stat += " \\white;(" + uniqueDesc.itemStatsNum[i, 0] + "-" + uniqueDesc.itemStatsNum[i, 1] + " Base Def)";
                                }
                            }

                            // A tinted line with no white segment gets a trailing white tag, so
                            // the blue ends with the line.
                            if (stat.Contains("\\blue;") && !stat.Contains("\\white;"))
                            {
                                stat += " \\white;";
                            }

                            unique.itemDesc += (stat + "\r\n");

                        }
                    }

                    // Only uniques with a known base reach the list.
                    items.Add(unique);
                }
            }

            // Each set gets its partial bonus text and its full bonus text. Set objects are
            // collected first because set items link to them in the next loops.
            foreach (KeyValuePair<string, SetItem> pr in setsTable.table)
            {
                set = new Set();
                set.index = pr.Value.index;
                set.name = pr.Value.name;


                //Changes name : remove newline and color, then takes last string
                string[] names = String.Concat(pr.Value.name.Split(color, StringSplitOptions.RemoveEmptyEntries)).Replace("\\n", "\r\n").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                // names must contain at least one non-empty line. An empty or tag-only name leaves
                // the array empty, and this index then throws IndexOutOfRangeException. Literal
                // backslash-n sequences in the name are turned into line breaks before the split.
                set.checkname = names[names.Length - 1];

                StringBuilder pppr = new StringBuilder();

                // Bonus slot j pairs the a and b properties and is labelled as the (j + 2)-item
                // bonus, so the first slot reads "(2 items)".
                for (int j = 0; j < pr.Value.ppropa.Length; j++)
                {
                    string[] prop = { pr.Value.ppropa[j], pr.Value.ppropb[j] };
                    string[] par = { pr.Value.ppara[j], pr.Value.pparb[j] };
                    int[,] arg = {     {pr.Value.parga[j, 0], pr.Value.parga[j,1]},
                                       {pr.Value.pargb[j, 0], pr.Value.pargb[j,1]}
                                  };

                    // A fresh ItemDesc per slot keeps these bonuses off any item's base stats.
                    string ppropLine = String.Concat(GetDesc(prop, par, arg, new ItemDesc()).Split(color, StringSplitOptions.None));

                    if (ppropLine != "")
                    {
                        // GetDesc separates lines with CRLF and trims the end. Replace therefore
                        // labels every line but the last, and the next Append labels the last one:
                        // "A\r\nB" becomes "A (2 items)\r\nB (2 items)\r\n". Empty slots add
                        // nothing.
                        pppr.Append(ppropLine.Replace("\r\n", " (" + (j + 2) + " items)\r\n"));
                        pppr.Append(" (" + (j + 2) + " items)");
                        pppr.Append("\r\n");
                    }
                }

                // The trailing CRLF from the last slot is trimmed.
                set.pdesc = pppr.ToString().TrimEnd();

                set.fdesc = String.Concat(GetDesc(pr.Value.fprop, pr.Value.fpar, pr.Value.farg, new ItemDesc()).Split(color, StringSplitOptions.None));

                // Sets are keyed by index, so a later set with the same index replaces the earlier
                // one.
                setItms[set.index] = set;

            }


            // First pass: every set item is created and appended to its set's member list in table
            // order before any description is built. The second pass needs each set's full member
            // list and the item's position in it.
            List<SetItems> setTemp = new List<SetItems>();
            foreach (SetItemsItem ri in setTable.list)
            {
                setItm = new SetItems();

                setItm.rus = 2;

                setItm.lvlReq = ri.levelreq;
                setItm.name = ri.index;
                setItm.setIndex = ri.set;

                if (setItms.ContainsKey(setItm.setIndex))
                {
                    setItm.set = setItms[setItm.setIndex];
                    // Items whose set index is unknown keep a null set but are still kept in
                    // setTemp and written.
                    setItms[setItm.setIndex].setItems.Add(setItm);
                }

                setTemp.Add(setItm);
            }

            // The second pass walks setTable.list in the same order as the first, so setTemp[sti]
            // is always the SetItems made from the same row ri.
            int sti = 0;
            ItemDesc[] setItemDescs;


            foreach (SetItemsItem ri in setTable.list)
            {

                setItm = setTemp[sti];
                sti++;
                // Entry 0 holds the base item with its own properties. Entries 1 to n hold one
                // copy per additional property slot, so each bonus tier accumulates its bonuses
                // separately.
                setItemDescs = new ItemDesc[ri.apropa.Length + 1];

                // Without a known base, the set item gets no item name, flags or description text.
                // It stays in setTemp and is still written.
                if (itemTable.table.ContainsKey(ri.item))
                {
                    ItemItem ii = itemTable.table[ri.item];
                    setItm.itemName = ii.skipname ? "" : ii.namestr;
                    setItm.itemFlag = new Tools.Flags(0, 0, 0, 0);
                    setItm.classFlag = 0;
                    if (ii.type != "" && itemTypeList.table.ContainsKey(ii.type))
                    {
                        if (setItm.itemName == "")
                        {
                            setItm.itemName = ItemType.SIsCharm(itemTypeList.table[ii.type]);
                        }
                        if (setItm.itemName == "Charm")
                        {
                            setItm.itemName += " [" + ii.invwidth + " x " + ii.invheight + "]";
                        }
                        setItm.itemFlag |= itemTypeList.table[ii.type].FlagSelf;
                        setItm.classFlag |= itemTypeList.table[ii.type].ClassFlag;
                    }

                    if (ii.type2 != "" && itemTypeList.table.ContainsKey(ii.type2))
                    {
                        if (setItm.itemName == "")
                        {
                            setItm.itemName = ItemType.SIsCharm(itemTypeList.table[ii.type2]);
                        }
                        if (setItm.itemName == "Charm")
                        {
                            setItm.itemName += " [" + ii.invwidth + " x " + ii.invheight + "]";
                        }
                        setItm.itemFlag |= itemTypeList.table[ii.type2].FlagSelf;
                        setItm.classFlag |= itemTypeList.table[ii.type2].ClassFlag;
                    }



                    // Each entry gets the same base stats and display rules as a unique. The
                    // entries are separate objects, so GetDesc calls for different tiers do not
                    // add into each other.
                    for (int j = 0; j < setItemDescs.Length; j++)
                    {
                        setItemDescs[j] = new ItemDesc();
                        setItemDescs[j].invcasenbr = ii.invheight * ii.invwidth;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Def, 0] = ii.minac;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Def, 1] = ii.maxac;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Dmg1, 0] = ii.mindam;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Dmg1, 1] = ii.maxdam;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Dmg2, 0] = ii._2handmindam;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Dmg2, 1] = ii._2handmaxdam;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.DmgT, 0] = ii.minmisdam;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.DmgT, 1] = ii.maxmisdam;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Dur, 0] = ii.durability;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Dur, 1] = ii.durability;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.CtB, 0] = ii.block;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.CtB, 1] = ii.block;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.ReqDex, 0] = ii.reqdex;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.ReqDex, 1] = ii.reqdex;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.ReqStr, 0] = ii.reqstr;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.ReqStr, 1] = ii.reqstr;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.ReqLvl, 0] = ii.levelreq;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.ReqLvl, 1] = ii.levelreq;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Smt, 0] = ii.mindam;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Smt, 1] = ii.maxdam;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Speed, 0] = ii.speed;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Speed, 1] = ii.speed;

                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Stack, 0] = ii.minstack;
                        setItemDescs[j].itemStatsNum[(int)ItemDesc.IDesc.Stack, 1] = ii.maxstack;

                        for (int i = 0; i < setItemDescs[j].itemStatsDisp.Length; i++)
                        {
                            setItemDescs[j].itemStatsDisp[i] = ((setItemDescs[j].itemStatsNum[i, 0] != setItemDescs[j].itemStatsNum[i, 1]) || (setItemDescs[j].itemStatsNum[i, 0] != 0));
                            setItemDescs[j].itemStatsNumNew[i, 0] = setItemDescs[j].itemStatsNum[i, 0];
                            setItemDescs[j].itemStatsNumNew[i, 1] = setItemDescs[j].itemStatsNum[i, 1];
                            setItemDescs[j].itemStatsNumNew[i, 2] = 100;
                            setItemDescs[j].itemStatsNumNew[i, 3] = 100;
                        }

                        if (!ii._1or2handed)
                        {
                            if (ii._2handed)
                            {
                                setItemDescs[j].itemStatsDisp[(int)ItemDesc.IDesc.Dmg1] = false;
                            }
                            else
                            {
                                setItemDescs[j].itemStatsDisp[(int)ItemDesc.IDesc.Dmg2] = false;
                            }
                        }

                        if (ii.bootshieldother != 2)
                        {
                            setItemDescs[j].itemStatsDisp[(int)ItemDesc.IDesc.Smt] = false;
                        }

                        if (ii.nodurability)
                        {
                            setItemDescs[j].itemStatsDisp[(int)ItemDesc.IDesc.Dur] = false;
                        }

                        if (!ii.stackable)
                        {
                            setItemDescs[j].itemStatsDisp[(int)ItemDesc.IDesc.Stack] = false;
                        }

                    }

                    // An addfunc other than 0 keeps the base properties in desc and lists the
                    // additional ones separately in sDesc, with a label per slot. addfunc 0 merges
                    // all of them into desc.
                    if (ri.addfunc != 0)
                    {
                        setItm.desc = String.Concat(GetDesc(ri.prop, ri.par, ri.arg, setItemDescs[0] ?? new ItemDesc()).Split(color, StringSplitOptions.None));
                        StringBuilder pppr = new StringBuilder();

                        // partialsetsize is the item count for slot j, starting at 2.
                        // currentsetpos and setsize stay -1 and 0 when the item has no set.
                        int partialsetsize = 2;
                        int currentsetpos = -1;
                        int setsize = 0;

                        if (setItm.set != null)
                        {
                            currentsetpos = setItm.set.setItems.IndexOf(setItm);
                            setsize = setItm.set.setItems.Count;
                        }

                        // One pass per additional property slot. Slot j renders into
                        // setItemDescs[j + 1], leaving entry 0 for the base properties.
                        for (int j = 0; j < setItemDescs.Length - 1; j++)
                        {

                            string[] prop = { ri.apropa[j], ri.apropb[j] };
                            string[] par = { ri.apara[j], ri.aparb[j] };
                            int[,] arg = {     {ri.aarga[j, 0], ri.aarga[j,1]},
                                       {ri.aargb[j, 0], ri.aargb[j,1]}
                                  };
                            string ppropLine = String.Concat(GetDesc(prop, par, arg, setItemDescs[j + 1]).Split(color, StringSplitOptions.None));

                            if (ppropLine != "")
                            {
                                // With addfunc 1, each bonus is labelled with another member of
                                // the set. Slots before the item's own position map to the member
                                // at j, and the rest to the member at j + 1, skipping the item
                                // itself. For members [A, B, C] with current B, slot 0 names A and
                                // slot 1 names C. When the item has no set, currentsetpos is -1,
                                // so the first test fails before set is dereferenced.
                                if (ri.addfunc == 1)
                                {
                                    string nextInSet = "Unknown";

                                    if (j < currentsetpos && j < setItm.set.setItems.Count)
                                    {
                                        nextInSet = setItm.set.setItems[j].name;
                                    }
                                    else if (setItm.set != null && j >= currentsetpos && (j + 1) < setItm.set.setItems.Count)
                                    {
                                        nextInSet = setItm.set.setItems[j + 1].name;
                                    }
                                    pppr.Append(ppropLine.Replace("\r\n", " (" + nextInSet + ")\r\n"));
                                    pppr.Append(" (" + nextInSet + ")\r\n");
                                }
                                else if (setsize != partialsetsize)
                                {
                                    pppr.Append(ppropLine.Replace("\r\n", " (" + partialsetsize + " items)\r\n"));
                                    pppr.Append(" (" + partialsetsize + " items)\r\n");
                                }
                                else
                                {
                                    pppr.Append(ppropLine.Replace("\r\n", " (Complete Set)\r\n"));
                                    pppr.Append(" (Complete Set)\r\n");
                                }
                            }
                            // The count advances even for empty slots, so labels stay tied to slot
                            // positions.
                            partialsetsize++;
                        }

                        setItm.sDesc = pppr.ToString().TrimEnd();
                    }
                    else
                    {
                        // All property columns are concatenated into one GetDesc call. Every bonus
                        // therefore adds into setItemDescs[0], and equal stats merge with the base
                        // properties.
                        setItm.desc = String.Concat(GetDesc((string[])Tools.ArrayManip.ConcatenateArrays(ri.prop, ri.apropa, ri.apropb), (string[])Tools.ArrayManip.ConcatenateArrays(ri.par, ri.apara, ri.aparb), (int[,])Tools.ArrayManip.ConcatenateArraysMultipleDim(0, ri.arg, ri.aarga, ri.aargb), setItemDescs[0] ?? new ItemDesc()).Split(color, StringSplitOptions.None));
                    }
                    string stat;


                    // The base stat block is rendered exactly as for uniques, from
                    // setItemDescs[0].
                    setItm.itemDesc = "";
                    for (int i = 0; i < setItemDescs[0].itemStatsDisp.Length; i++)
                    {
                        if (setItemDescs[0].itemStatsDisp[i])
                        {
                            int num1 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 0] * setItemDescs[0].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 4];
                            int num2 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 0] * setItemDescs[0].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 5];
                            int num3 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 1] * setItemDescs[0].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 6];
                            int num4 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 1] * setItemDescs[0].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 7];

                            string chk = "";
                            string chk2 = "";

                            double num1s = ((double)num1 + num3) / 2;
                            string num1s2 = num1s.ToString();
                            double num2s = ((double)num2 + num4) / 2;
                            string num2s2 = num2s.ToString();

                            stat = ItemDesc.itemStats[i];

                            if (num1 != setItemDescs[0].itemStatsNum[i, 0] || num2 != setItemDescs[0].itemStatsNum[i, 0] || num3 != setItemDescs[0].itemStatsNum[i, 1] || num4 != setItemDescs[0].itemStatsNum[i, 1])
                            {
                                stat += "\\blue;";
                            }
                            if (num1 == num2)
                            {
                                chk += " " + num1;
                            }
                            else
                            {
                                chk += " (" + num1 + "-" + num2 + ")";
                            }
                            if (num3 == num4)
                            {
                                chk2 += " " + num3;
                            }
                            else
                            {
                                chk2 += " (" + num3 + "-" + num4 + ")";
                            }

                            if (num2 == num4 && num1 == num2 && num4 == num3)
                            {
                                chk2 = chk;
                            }

                            if (i == (int)ItemDesc.IDesc.CtB)
                            {
                                chk += "%";
                                chk2 += "%";
                            }

                            if (chk == chk2)
                            {
                                stat += chk;
                            }
                            else
                            {
                                stat += chk + " To" + chk2;
                            }

                            if (i == (int)ItemDesc.IDesc.Dmg1 || i == (int)ItemDesc.IDesc.Dmg2 || i == (int)ItemDesc.IDesc.DmgT)
                            {
                                if (num1s2 == num2s2)
                                {
                                    stat += " \\white;(" + num1s2 + " Avg)";
                                }
                                else
                                {
                                    stat += " \\white;(" + num1s2 + "-" + num2s2 + " Avg)";
                                }
                            }

                            if (i == (int)ItemDesc.IDesc.Def && stat.Contains("\\blue;"))
                            {
                                if (setItemDescs[0].itemStatsNum[i, 0] == setItemDescs[0].itemStatsNum[i, 1])
                                {
                                    stat += " \\white;(" + setItemDescs[0].itemStatsNum[i, 0] + " Base Def)";
                                }
                                else
                                {
                                    stat += " \\white;(" + setItemDescs[0].itemStatsNum[i, 0] + "-" + setItemDescs[0].itemStatsNum[i, 1] + " Base Def)";
                                }
                            }

                            if (stat.Contains("\\blue;") && !stat.Contains("\\white;"))
                            {
                                stat += " \\white;";
                            }

                            setItm.itemDesc += (stat + "\r\n");

                            // With an addfunc other than 0, each stat row is followed by one green
                            // line per bonus tier that changes it. A row hidden on the base or on
                            // that tier produces no such line.
                            if (ri.addfunc != 0)
                            {

                                for (int j = 1; j < setItemDescs.Length; j++)
                                {
                                    if (setItemDescs[j].itemStatsDisp[i] && setItemDescs[0].itemStatsDisp[i])
                                    {
                                        int numa1 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 0] * setItemDescs[j].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 4];
                                        int numa2 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 0] * setItemDescs[j].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 5];
                                        int numa3 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 1] * setItemDescs[j].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 6];
                                        int numa4 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 1] * setItemDescs[j].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 7];

                                        stat = ItemDesc.itemStats[i];

                                        // A tier whose own properties did not change this row is
                                        // skipped, judged by its values before any folding.
                                        if (numa1 != setItemDescs[j].itemStatsNum[i, 0] || numa2 != setItemDescs[j].itemStatsNum[i, 0] || numa3 != setItemDescs[j].itemStatsNum[i, 1] || numa4 != setItemDescs[j].itemStatsNum[i, 1])
                                        {
                                            // addfunc 1: the base item's percent and flat columns
                                            // are added into the tier's, and the larger base range
                                            // is kept. 100 is taken off the percent columns
                                            // because both sides started at 100, so base 150% and
                                            // tier 120% give 270 - 100 = 170%. The tier line then
                                            // shows the combined value.
                                            if (ri.addfunc == 1)
                                            {
                                                for (int k = 2; k < setItemDescs[0].itemStatsNumNew.GetLength(1); k++)
                                                {
                                                    setItemDescs[j].itemStatsNumNew[i, k] += setItemDescs[0].itemStatsNumNew[i, k];
                                                }
                                                setItemDescs[j].itemStatsNumNew[i, 0] = Math.Max(setItemDescs[0].itemStatsNumNew[i, 0], setItemDescs[j].itemStatsNumNew[i, 0]);
                                                setItemDescs[j].itemStatsNumNew[i, 1] = Math.Max(setItemDescs[0].itemStatsNumNew[i, 1], setItemDescs[j].itemStatsNumNew[i, 1]);
                                                setItemDescs[j].itemStatsNumNew[i, 2] -= 100;
                                                setItemDescs[j].itemStatsNumNew[i, 3] -= 100;
                                                numa1 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 0] * setItemDescs[j].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 4];
                                                numa2 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 0] * setItemDescs[j].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 5];
                                                numa3 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 1] * setItemDescs[j].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 6];
                                                numa4 = (int)Math.Floor((setItemDescs[j].itemStatsNumNew[i, 1] * setItemDescs[j].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[j].itemStatsNumNew[i, 7];

                                                chk = "";
                                                chk2 = "";

                                                num1s = ((double)numa1 + numa3) / 2;
                                                num1s2 = num1s.ToString();
                                                num2s = ((double)numa2 + numa4) / 2;
                                                num2s2 = num2s.ToString();

                                                stat += "\\green;";

                                                if (numa1 == numa2)
                                                {
                                                    chk += " " + numa1;
                                                }
                                                else
                                                {
                                                    chk += " (" + numa1 + "-" + numa2 + ")";
                                                }
                                                if (numa3 == numa4)
                                                {
                                                    chk2 += " " + numa3;
                                                }
                                                else
                                                {
                                                    chk2 += " (" + numa3 + "-" + numa4 + ")";
                                                }

                                                if (numa2 == numa4 && numa1 == numa2 && numa4 == numa3)
                                                {
                                                    chk2 = chk;
                                                }

                                                if (i == (int)ItemDesc.IDesc.CtB)
                                                {
                                                    chk += "%";
                                                    chk2 += "%";
                                                }

                                                if (chk == chk2)
                                                {
                                                    stat += chk;
                                                }
                                                else
                                                {
                                                    stat += chk + " To" + chk2;
                                                }

                                                if (i == (int)ItemDesc.IDesc.Dmg1 || i == (int)ItemDesc.IDesc.Dmg2 || i == (int)ItemDesc.IDesc.DmgT)
                                                {
                                                    if (num1s2 == num2s2)
                                                    {
                                                        stat += " \\white;(" + num1s2 + " Avg)";
                                                    }
                                                    else
                                                    {
                                                        stat += " \\white;(" + num1s2 + "-" + num2s2 + " Avg)";
                                                    }
                                                }

                                                if (stat.Contains("\\green;") && !stat.Contains("\\white;"))
                                                {
                                                    stat += " \\white;";
                                                }

                                                // The member shown is picked as in the sDesc labels,
                                                // shifted by one because tier j belongs to bonus
                                                // slot j - 1.
                                                int currentpos = -1;
                                                if (setItm.set != null)
                                                {
                                                    currentpos = setItm.set.setItems.IndexOf(setItm);
                                                }

                                                string nextInSet = "Unknown";

                                                if (j - 1 < currentpos && j - 1 < setItm.set.setItems.Count)
                                                {
                                                    nextInSet = setItm.set.setItems[j - 1].name;
                                                }
                                                else if (setItm.set != null && j - 1 >= currentpos && j < setItm.set.setItems.Count)
                                                {
                                                    nextInSet = setItm.set.setItems[j].name;
                                                }

                                                setItm.itemDesc += stat + " (" + nextInSet + ")" + "\r\n";

                                            }
                                            else
                                            {
                                                // Other addfunc values fold each tier into
                                                // setItemDescs[0] itself, so the totals are
                                                // cumulative: the line for a later tier includes
                                                // every earlier tier's bonus. With base 100% and a
                                                // tier of 120%, 220 - 100 gives 120%.
                                                for (int k = 2; k < setItemDescs[0].itemStatsNumNew.GetLength(1); k++)
                                                {
                                                    setItemDescs[0].itemStatsNumNew[i, k] += setItemDescs[j].itemStatsNumNew[i, k];
                                                }
                                                setItemDescs[0].itemStatsNumNew[i, 0] = Math.Max(setItemDescs[0].itemStatsNumNew[i, 0], setItemDescs[j].itemStatsNumNew[i, 0]);
                                                setItemDescs[0].itemStatsNumNew[i, 1] = Math.Max(setItemDescs[0].itemStatsNumNew[i, 1], setItemDescs[j].itemStatsNumNew[i, 1]);
                                                setItemDescs[0].itemStatsNumNew[i, 2] -= 100;
                                                setItemDescs[0].itemStatsNumNew[i, 3] -= 100;

                                                numa1 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 0] * setItemDescs[0].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 4];
                                                numa2 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 0] * setItemDescs[0].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 5];
                                                numa3 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 1] * setItemDescs[0].itemStatsNumNew[i, 2] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 6];
                                                numa4 = (int)Math.Floor((setItemDescs[0].itemStatsNumNew[i, 1] * setItemDescs[0].itemStatsNumNew[i, 3] / 100.0)) + setItemDescs[0].itemStatsNumNew[i, 7];

                                                chk = "";
                                                chk2 = "";

                                                num1s = ((double)numa1 + numa3) / 2;
                                                num1s2 = num1s.ToString();
                                                num2s = ((double)numa2 + numa4) / 2;
                                                num2s2 = num2s.ToString();

                                                stat += "\\green;";

                                                if (numa1 == numa2)
                                                {
                                                    chk += " " + numa1;
                                                }
                                                else
                                                {
                                                    chk += " (" + numa1 + "-" + numa2 + ")";
                                                }
                                                if (numa3 == numa4)
                                                {
                                                    chk2 += " " + numa3;
                                                }
                                                else
                                                {
                                                    chk2 += " (" + numa3 + "-" + numa4 + ")";
                                                }

                                                if (numa2 == numa4 && numa1 == numa2 && numa4 == numa3)
                                                {
                                                    chk2 = chk;
                                                }

                                                if (i == (int)ItemDesc.IDesc.CtB)
                                                {
                                                    chk += "%";
                                                    chk2 += "%";
                                                }

                                                if (chk == chk2)
                                                {
                                                    stat += chk;
                                                }
                                                else
                                                {
                                                    stat += chk + " To" + chk2;
                                                }

                                                if (i == (int)ItemDesc.IDesc.Dmg1 || i == (int)ItemDesc.IDesc.Dmg2 || i == (int)ItemDesc.IDesc.DmgT)
                                                {
                                                    if (num1s2 == num2s2)
                                                    {
                                                        stat += " \\white;(" + num1s2 + " Avg)";
                                                    }
                                                    else
                                                    {
                                                        stat += " \\white;(" + num1s2 + "-" + num2s2 + " Avg)";
                                                    }
                                                }

                                                if (stat.Contains("\\green;") && !stat.Contains("\\white;"))
                                                {
                                                    stat += " \\white;";
                                                }

                                                // Tier j corresponds to bonus slot j - 1, whose item
                                                // count is j + 1. This matches the "(N items)"
                                                // labels in sDesc.
                                                setItm.itemDesc += stat + " (" + (j + 1) + " items)" + "\r\n";

                                            }

                                        }
                                    }

                                }
                            }
                        }

                    }

                }
            }


            // data.xml is written to the working directory and replaced on every run. Indented
            // formatting with zero indentation puts each element on its own line with no leading
            // spaces.
            using (StreamWriter sw = new StreamWriter(@"data.xml", false))
            {
                XmlTextWriter xw = new XmlTextWriter(sw);
                xw.Formatting = Formatting.Indented;
                xw.Indentation = 0;
                xw.IndentChar = ' ';
                xw.WriteStartDocument();
                xw.WriteStartElement("DATA");
                xw.WriteStartElement("RUNES");

                // Runes come out in the dictionary's enumeration order, which Dictionary does not
                // promise to match the sorted code order.
                foreach (Rune r1 in rs.Values)
                {
                    r1.ToXML(xw);
                }

                xw.WriteEndElement();
                xw.WriteStartElement("RUNEWORDS");

                foreach (Item item in items)
                {

                    // items holds both runewords and uniques. The rus value picks the section, and
                    // each section keeps the order in which its records were added.
                    if (item.rus == 0)
                    {
                        item.ToXML(xw);
                    }
                }

                xw.WriteEndElement();
                xw.WriteStartElement("UNIQUES");

                foreach (Item item in items)
                {

                    if (item.rus == 1)
                    {
                        item.ToXML(xw);
                    }
                }

                xw.WriteEndElement();
                xw.WriteStartElement("SETITEMS");

                // Set items are written from setTemp, so items without a known base or set are
                // included too.
                foreach (Item item in setTemp)
                {
                    item.ToXML(xw);
                }

                xw.WriteEndElement();
                xw.WriteStartElement("SETS");

                // Sets also follow dictionary enumeration order.
                foreach (KeyValuePair<string, Set> item in setItms)
                {
                    item.Value.ToXML(xw);
                }

                xw.WriteEndElement();
                xw.WriteStartElement("SKILLS");

                foreach (SkillsItem skill in skillsTable.list)
                {
                    skill.ToXML(xw);
                }

                xw.WriteEndElement();
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// Overload for text-only use. The fresh ItemDesc absorbs the bonus side effects and is
        /// then discarded.
        /// </summary>
        public string GetDesc(string[] prop, string[] param, int[,] arg)
        {
            return GetDesc(prop, param, arg, new ItemDesc());
        }

        /// <summary>
        /// Expands property codes into stat lines, sorts them, merges duplicates by func, folds
        /// fully matched description groups into one line, and pairs min and max damage into
        /// combined lines. It then renders the rest per func, orders the lines by priority and
        /// joins them with CRLF. Along the way it adds percent and flat bonuses into itemDesc,
        /// which the caller reads afterwards. param and arg must have at least prop.Length rows.
        /// </summary>
        public string GetDesc(string[] prop, string[] param, int[,] arg, ItemDesc itemDesc)
        {
            StringBuilder text = new StringBuilder("");
            List<DescLine> renderedProp = new List<DescLine>();
            List<ISCLine> props = new List<ISCLine>();

            for (int i = 0; i < prop.Length; i++)
            {

                // Property codes not in the properties table are skipped silently. One property
                // can expand to several stats, each with its own func, and entries with func 0 or
                // below are ignored.
                if (propertiesTable.table.ContainsKey(prop[i]))
                {
                    PropertiesItem pr = propertiesTable.table[prop[i]];

                    for (int j = 0; j < pr.stat.Length; j++)
                    {
                        string stat = pr.stat[j];


                        if (pr.func[j] > 0)
                        {
                            switch (pr.func[j])
                            {
                                // Funcs 5 and 6 get fixed stat names so the damage pairing below
                                // can find them.
                                case 5: props.Add(new ISCLine(pr.code, "mindamage", pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1])); break;
                                case 6: props.Add(new ISCLine(pr.code, "maxdamage", pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1])); break;
                                // Funcs 7 and 23 get no stat name and are handled by func alone.
                                case 7: props.Add(new ISCLine(pr.code, "", pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1])); break;
                                // Func 18 is skipped: continue moves on to the next stat of the
                                // property.
                                case 18: continue;
                                case 20: props.Add(new ISCLine(pr.code, "item_indesctructible", pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1])); break;
                                case 23: props.Add(new ISCLine(pr.code, "", pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1])); break;
                                // Func 15 takes arg[i, 0] for both ends and 16 takes arg[i, 1] for
                                // both, so args 3 and 7 give 3-3 and 7-7.
                                case 15: props.Add(new ISCLine(pr.code, stat, pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 0])); break;
                                case 16: props.Add(new ISCLine(pr.code, stat, pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 1], arg[i, 1])); break;
                                // Func 17 uses the parameter as a fixed value when it is an
                                // integer, and 0 otherwise. k declared here is visible in the next
                                // case because a switch block is one scope.
                                case 17: int k = 0; k = Int32.TryParse(param[i], out k) ? k : 0; props.Add(new ISCLine(pr.code, stat, pr.func[j], pr.set[j], pr.val[j], param[i], k, k)); break;
                                // Func 14 prefers a positive numeric parameter as a fixed value.
                                // Otherwise it uses the arg range, and it adds nothing when both
                                // args are 0. Param "3" gives 3-3, and an empty param with args 1
                                // and 4 gives 1-4.
                                case 14: k = 0; k = Int32.TryParse(param[i], out k) ? k : 0;
                                    if (k > 0)
                                    {
                                        props.Add(new ISCLine(pr.code, stat, pr.func[j], pr.set[j], pr.val[j], param[i], k, k));
                                    }
                                    else if (arg[i, 0] == 0 && arg[i, 1] == 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        props.Add(new ISCLine(pr.code, stat, pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1]));
                                    }
                                    break;
                                default: props.Add(new ISCLine(pr.code, stat, pr.func[j], pr.set[j], pr.val[j], param[i], arg[i, 0], arg[i, 1])); break;
                            }
                        }
                    }
                }
            }

            // The merge below only compares neighbours, so it relies on this sort placing lines of
            // the same func and stat next to each other.
            props.Sort();

            SkillsItem skillComp = new SkillsItem();

            // After a merge the neighbour is removed and i steps back, so the same line is
            // compared again with its new neighbour and runs of three or more collapse. The bound
            // is re-read on each pass as the list shrinks.
            for (int i = 0; i < props.Count - 1; i++)
            {
                if (props[i].func == props[i + 1].func && props[i].stat == props[i + 1].stat)
                {
                    switch (props[i].func)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        // These kinds are summed end by end: +5-10 and +3 give +8-13.
                        case 13: props[i].min += props[i + 1].min; props[i].max += props[i + 1].max; props.RemoveAt(i + 1); i--; break;
                        // Only lines with the same parameter are summed; others stay separate.
                        case 10: if (props[i].param == props[i + 1].param) { props[i].min += props[i + 1].min; props[i].max += props[i + 1].max; props.RemoveAt(i + 1); i--; } break;
                        // The widest range is kept rather than a sum: 1-2 and 3-4 give 1-4.
                        case 14: props[i].min = Math.Min(props[i].min, props[i + 1].min); props[i].max = Math.Max(props[i].max, props[i + 1].max); props.RemoveAt(i + 1); i--; break;
                        // Only the min end is summed and then copied to max. Func 16 does the same
                        // on the max end.
                        case 15: props[i].min += props[i + 1].min; props[i].max = props[i].min; props.RemoveAt(i + 1); i--; break;
                        case 16: props[i].max += props[i + 1].max; props[i].min = props[i].max; props.RemoveAt(i + 1); i--; break;
                        // The parameters are parsed and summed into a fixed value, so "50" and
                        // "25" give 75. For poisonlength the first length is kept instead of being
                        // summed. Non-numeric parameters count as 0.
                        case 17: int j = Int32.TryParse(props[i].param, out j) ? j : 0; int k = j; if (props[i].stat != "poisonlength") { k += Int32.TryParse(props[i + 1].param, out j) ? j : 0; } props[i].param = k.ToString(); props[i].min = k; props[i].max = k; props.RemoveAt(i + 1); i--; break;
                        case 18: continue;
                        // Lines merge only when they share the same max and the same skill, and
                        // then only min is summed. SameSkill also matches a skill given by number
                        // against one given by name.
                        case 19: if (props[i].max == props[i + 1].max && SameSkill(props[i].param, props[i + 1].param)) { props[i].min += props[i + 1].min; props.RemoveAt(i + 1); i--; } break;
                        // Duplicates of funcs 20 and 23 are simply dropped, so the line appears
                        // once. Kinds without a case here, such as 11, 12 and 24, are never
                        // merged.
                        case 20: props.RemoveAt(i + 1); i--; break;
                        case 21: if (props[i].val == props[i + 1].val) { props[i].min += props[i + 1].min; props[i].max += props[i + 1].max; props.RemoveAt(i + 1); i--; } break;
                        case 22: if (SameSkill(props[i].param, props[i + 1].param)) { props[i].min += props[i + 1].min; props[i].max += props[i + 1].max; props.RemoveAt(i + 1); i--; } break;
                        case 23: props.RemoveAt(i + 1); i--; break;
                    }
                }
            }


            // Working copy of the per-group counters from the stat cost table, so decrementing
            // them changes only this call. Every group number found below must be a key of
            // iscTable.groups.
            Dictionary<int, int> l_num = new Dictionary<int, int>(iscTable.groups);
            Dictionary<int, string> l_param = new Dictionary<int, string>();
            Dictionary<int, int[]> l_nmax = new Dictionary<int, int[]>();

            for (int i = 0; i < props.Count; i++)
            {
                // The first stat seen for a group sets the reference parameter and range. Each
                // later stat of the group counts down only if it matches that reference exactly.
                // When the counter reaches 0, every earlier stat of the group is removed, and the
                // current one stays to be rendered with the group's text. Four group stats all at
                // +10 collapse into one line; if one says +5, the counter never reaches 0 and each
                // stat is rendered on its own.
                if (iscTable.table.ContainsKey(props[i].stat))
                {
                    ItemStatCostItem isc = iscTable.table[props[i].stat];
                    if (isc.dgrp > 0)
                    {
                        if (!l_nmax.ContainsKey(isc.dgrp))
                        {
                            l_param[isc.dgrp] = props[i].param;
                            l_nmax[isc.dgrp] = new int[] { props[i].min, props[i].max };
                            l_num[isc.dgrp]--;
                        }

                        else if (l_param[isc.dgrp] == props[i].param && l_nmax[isc.dgrp][0] == props[i].min && l_nmax[isc.dgrp][1] == props[i].max)
                        {
                            l_num[isc.dgrp]--;
                        }

                        if (l_num[isc.dgrp] == 0)
                        {
                            // Removing at j shifts the rest left, so both j and i step back to
                            // keep pointing at the same lines.
                            for (int j = 0; j < i; j++)
                            {
                                if (iscTable.table.ContainsKey(props[j].stat) && iscTable.table[props[j].stat].dgrp == isc.dgrp)
                                {
                                    props.RemoveAt(j);
                                    i--;
                                    j--;
                                }
                            }
                        }
                    }
                }
            }

            // Layout per damage kind: [0] is the index of the min stat or -1, [1] and [2] its
            // range, [3] the index of the max stat or -1, [4] and [5] its range, and [6] the
            // description priority. Poison uses [6] for the index of its length stat, [7] and [8]
            // for the length range, and [9] for priority. A stat found twice keeps the last index.
            int[] damage = { -1, 0, 0, -1, 0, 0, -1, 0, 0, 0 };
            int[] fire = { -1, 0, 0, -1, 0, 0, -1, 0, 0, 0 };
            int[] magic = { -1, 0, 0, -1, 0, 0, -1, 0, 0, 0 };
            int[] lightning = { -1, 0, 0, -1, 0, 0, -1, 0, 0, 0 };
            int[] cold = { -1, 0, 0, -1, 0, 0, -1, 0, 0, 0 };
            int[] poisontot = { -1, 0, 0, -1, 0, 0, -1, 0, 0, 0 };

            for (int i = 0; i < props.Count; i++)
            {
                if (iscTable.table.ContainsKey(props[i].stat))
                {
                    switch (props[i].stat)
                    {
                        case "mindamage": damage[0] = i; damage[1] = props[i].min; damage[2] = props[i].max; damage[6] = iscTable.table[props[i].stat].descpriority; break;
                        case "maxdamage": damage[3] = i; damage[4] = props[i].min; damage[5] = props[i].max; break;
                        case "firemindam": fire[0] = i; fire[1] = props[i].min; fire[2] = props[i].max; fire[6] = iscTable.table[props[i].stat].descpriority; break;
                        case "firemaxdam": fire[3] = i; fire[4] = props[i].min; fire[5] = props[i].max; break;
                        case "lightmindam": lightning[0] = i; lightning[1] = props[i].min; lightning[2] = props[i].max; lightning[6] = iscTable.table[props[i].stat].descpriority; break;
                        case "lightmaxdam": lightning[3] = i; lightning[4] = props[i].min; lightning[5] = props[i].max; break;
                        case "magicmindam": magic[0] = i; magic[1] = props[i].min; magic[2] = props[i].max; magic[6] = iscTable.table[props[i].stat].descpriority; break;
                        case "magicmaxdam": magic[3] = i; magic[4] = props[i].min; magic[5] = props[i].max; break;
                        case "coldmindam": cold[0] = i; cold[1] = props[i].min; cold[2] = props[i].max; cold[6] = iscTable.table[props[i].stat].descpriority; break;
                        case "coldmaxdam": cold[3] = i; cold[4] = props[i].min; cold[5] = props[i].max; break;
                        case "poisonmindam": poisontot[0] = i; poisontot[1] = props[i].min; poisontot[2] = props[i].max; poisontot[9] = iscTable.table[props[i].stat].descpriority; break;
                        case "poisonmaxdam": poisontot[3] = i; poisontot[4] = props[i].min; poisontot[5] = props[i].max; break;
                        case "poisonlength": poisontot[6] = i; poisontot[7] = props[i].min; poisontot[8] = props[i].max; break;
                    }
                }
            }

            List<int> listTodelete = new List<int>();

            string[] str, str2;
            string a, b;
            // A combined line needs both the min and the max stat. When the two ends read the
            // same, the single-value template is used; otherwise the range template is. With the
            // fallback pieces, min 3 and max 7 give "Adds 3-7 damage.", while min and max both at
            // 10 give "+10 damage.".
            if (damage[0] >= 0 && damage[3] >= 0)
            {
                str = tbl.table.ContainsKey("strModMinDamageRange") ? tbl.table["strModMinDamageRange"].Split(sep, 3, StringSplitOptions.None) : new string[] { "Adds ", "-", " damage." };
                str2 = tbl.table.ContainsKey("strModMinDamage") ? tbl.table["strModMinDamage"].Split(sep, 2, StringSplitOptions.None) : new string[] { "+", " damage." };

                // Each end reads as "(3 to 5)" when its own range varies, and as a plain number
                // otherwise. These texts are compared to choose the template.
                a = (damage[1] != damage[2] ? "(" + damage[1] + " to " + damage[2] + ")" : damage[1].ToString());
                b = (damage[4] != damage[5] ? "(" + damage[4] + " to " + damage[5] + ")" : damage[4].ToString());

                if (a != b)
                {
                    switch (str.Length)
                    {
                        case 1: str[0] += a; break;
                        case 2: str[0] += a + str[1] + b; break;
                        case 3: str[0] += (a + str[1] + b + str[2]); break;
                        default: str[0] = ""; break;
                    }
                }
                else
                {
                    // The single form overwrites str[0] with the str2 pieces, since the rendered
                    // line is always taken from str[0].
                    switch (str2.Length)
                    {
                        case 1: str[0] = str2[0] + a; break;
                        case 2: str[0] = str2[0] + a + str2[1]; break;
                        default: str[0] = ""; break;
                    }
                }

                // Both source stats are queued for removal, so the per-func rendering below does
                // not print them again.
                renderedProp.Add(new DescLine(str[0], damage[6]));
                listTodelete.Add(damage[0]);
                listTodelete.Add(damage[3]);

                // Only physical damage changes the item's damage rows. The min stat adds to the
                // min-end flat columns 4 and 5, and the max stat to the max-end columns 6 and 7,
                // of all three rows.
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 4] += damage[1];
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 5] += damage[2];

                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 4] += damage[1];
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 5] += damage[2];

                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 4] += damage[1];
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 5] += damage[2];

                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 6] += damage[4];
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 7] += damage[5];

                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 6] += damage[4];
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 7] += damage[5];

                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 6] += damage[4];
                itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 7] += damage[5];
            }

            // Elemental pairs follow the same template logic with their own tbl keys, but they
            // only produce text and do not touch itemDesc.
            if (fire[0] >= 0 && fire[3] >= 0)
            {
                str = tbl.table.ContainsKey("strModFireDamageRange") ? tbl.table["strModFireDamageRange"].Split(sep, 3, StringSplitOptions.None) : new string[] { "Adds ", "-", " fire damage." };
                str2 = tbl.table.ContainsKey("strModFireDamage") ? tbl.table["strModFireDamage"].Split(sep, 2, StringSplitOptions.None) : new string[] { "+", " fire damage." };

                a = (fire[1] != fire[2] ? "(" + fire[1] + " to " + fire[2] + ")" : fire[1].ToString());
                b = (fire[4] != fire[5] ? "(" + fire[4] + " to " + fire[5] + ")" : fire[4].ToString());

                if (a != b)
                {
                    switch (str.Length)
                    {
                        case 1: str[0] += a; break;
                        case 2: str[0] += a + str[1] + b; break;
                        case 3: str[0] += (a + str[1] + b + str[2]); break;
                        default: str[0] = ""; break;
                    }
                }
                else
                {
                    switch (str2.Length)
                    {
                        case 1: str[0] = str2[0] + a; break;
                        case 2: str[0] = str2[0] + a + str2[1]; break;
                        default: str[0] = ""; break;
                    }
                }

                renderedProp.Add(new DescLine(str[0], fire[6]));
                listTodelete.Add(fire[0]);
                listTodelete.Add(fire[3]);
            }

            if (lightning[0] >= 0 && lightning[3] >= 0)
            {
                str = tbl.table.ContainsKey("strModLightningDamageRange") ? tbl.table["strModLightningDamageRange"].Split(sep, 3, StringSplitOptions.None) : new string[] { "Adds ", "-", " lightning damage." };
                str2 = tbl.table.ContainsKey("strModLightningDamage") ? tbl.table["strModLightningDamage"].Split(sep, 2, StringSplitOptions.None) : new string[] { "+", " lightning damage." };

                a = (lightning[1] != lightning[2] ? "(" + lightning[1] + " to " + lightning[2] + ")" : lightning[1].ToString());
                b = (lightning[4] != lightning[5] ? "(" + lightning[4] + " to " + lightning[5] + ")" : lightning[4].ToString());

                if (a != b)
                {
                    switch (str.Length)
                    {
                        case 1: str[0] += a; break;
                        case 2: str[0] += a + str[1] + b; break;
                        case 3: str[0] += (a + str[1] + b + str[2]); break;
                        default: str[0] = ""; break;
                    }
                }
                else
                {
                    switch (str2.Length)
                    {
                        case 1: str[0] = str2[0] + a; break;
                        case 2: str[0] = str2[0] + a + str2[1]; break;
                        default: str[0] = ""; break;
                    }
                }

                renderedProp.Add(new DescLine(str[0], lightning[6]));
                listTodelete.Add(lightning[0]);
                listTodelete.Add(lightning[3]);
            }

            if (magic[0] >= 0 && magic[3] >= 0)
            {
                str = tbl.table.ContainsKey("strModMagicDamageRange") ? tbl.table["strModMagicDamageRange"].Split(sep, 3, StringSplitOptions.None) : new string[] { "Adds ", "-", " magic damage." };
                str2 = tbl.table.ContainsKey("strModMagicDamage") ? tbl.table["strModMagicDamage"].Split(sep, 2, StringSplitOptions.None) : new string[] { "+", " magic damage." };

                a = (magic[1] != magic[2] ? "(" + magic[1] + " to " + magic[2] + ")" : magic[1].ToString());
                b = (magic[4] != magic[5] ? "(" + magic[4] + " to " + magic[5] + ")" : magic[4].ToString());

                if (a != b)
                {
                    switch (str.Length)
                    {
                        case 1: str[0] += a; break;
                        case 2: str[0] += a + str[1] + b; break;
                        case 3: str[0] += (a + str[1] + b + str[2]); break;
                        default: str[0] = ""; break;
                    }
                }
                else
                {
                    switch (str2.Length)
                    {
                        case 1: str[0] = str2[0] + a; break;
                        case 2: str[0] = str2[0] + a + str2[1]; break;
                        default: str[0] = ""; break;
                    }
                }
              
                renderedProp.Add(new DescLine(str[0], magic[6]));
                listTodelete.Add(magic[0]);
                listTodelete.Add(magic[3]);
            }

            if (cold[0] >= 0 && cold[3] >= 0)
            {
                str = tbl.table.ContainsKey("strModColdDamageRange") ? tbl.table["strModColdDamageRange"].Split(sep, 3, StringSplitOptions.None) : new string[] { "Adds ", "-", " cold damage." };
                str2 = tbl.table.ContainsKey("strModColdDamage") ? tbl.table["strModColdDamage"].Split(sep, 2, StringSplitOptions.None) : new string[] { "+", " cold damage." };

                a = (cold[1] != cold[2] ? "(" + cold[1] + " to " + cold[2] + ")" : cold[1].ToString());
                b = (cold[4] != cold[5] ? "(" + cold[4] + " to " + cold[5] + ")" : cold[4].ToString());

                if (a != b)
                {
                    switch (str.Length)
                    {
                        case 1: str[0] += a; break;
                        case 2: str[0] += a + str[1] + b; break;
                        case 3: str[0] += (a + str[1] + b + str[2]); break;
                        default: str[0] = ""; break;
                    }
                }
                else
                {
                    switch (str2.Length)
                    {
                        case 1: str[0] = str2[0] + a; break;
                        case 2: str[0] = str2[0] + a + str2[1]; break;
                        default: str[0] = ""; break;
                    }
                }

                renderedProp.Add(new DescLine(str[0], cold[6]));
                listTodelete.Add(cold[0]);
                listTodelete.Add(cold[3]);
            }

            // The full poison line needs min, max and length. With only one damage end plus
            // length, a fixed English form is used. A damage end without a length is removed with
            // no text at all.
            if (poisontot[0] >= 0 && poisontot[3] >= 0 && poisontot[6] >= 0)
            {
                str = tbl.table.ContainsKey("strPoisonDamageRange") ? tbl.table["strPoisonDamageRange"].Split(sep, 4, StringSplitOptions.None) : new string[] { "Adds ", "-", " poison damage over ", " seconds " };
                str2 = tbl.table.ContainsKey("strPoisonDamage") ? tbl.table["strPoisonDamage"].Split(sep, 3, StringSplitOptions.None) : new string[] { "+", " poison damage over ", " seconds" };

                // Poison damage is stored per frame in 256ths and is multiplied by the length in
                // frames. For example, min 512 with length 75 gives 512/256*75/25 = 6 in the range
                // form and in the single-value form.
                a = (poisontot[1] != poisontot[2] ? "(" + Math.Floor(((double)poisontot[1] / 256) * poisontot[7] / 25) + " to " + Math.Floor(((double)poisontot[2] / 256) * poisontot[7] / 25) + ")" : Math.Floor(((double)poisontot[2] / 256) * poisontot[7] / 25).ToString());
                b = (poisontot[4] != poisontot[5] ? "(" + Math.Floor(((double)poisontot[4] / 256) * poisontot[7] / 25) + " to " + Math.Floor(((double)poisontot[5] / 256) * poisontot[7] / 25) + ")" : Math.Floor(((double)poisontot[4] / 256) * poisontot[7] / 25).ToString());

                // The length is shown in whole seconds by integer division by 25: 75 gives 3, 60
                // gives 2, and a 50-100 range prints "(2 to 4)". The damage conversion above uses
                // the min-side length [7] even when the length varies.
                string time = (poisontot[7] != poisontot[8] ? "(" + (poisontot[7] / 25) + " to " + (poisontot[8] / 25) + ")" : (poisontot[7] / 25).ToString());

                if (a != b)
                {
                    switch (str.Length)
                    {
                        case 1: str[0] += a; break;
                        case 2: str[0] += a + str[1] + b; break;
                        case 3: str[0] += a + str[1] + b + str[2] + time; break;
                        case 4: str[0] += a + str[1] + b + str[2] + time + str[3]; break;
                        default: str[0] = ""; break;
                    }
                }
                else
                {
                    switch (str2.Length)
                    {
                        case 1: str[0] = str2[0] + a; break;
                        case 2: str[0] = str2[0] + a + str2[1] + time; break;
                        case 3: str[0] = str2[0] + a + str2[1] + time + str2[2]; break;
                        default: str[0] = ""; break;
                    }
                }

                renderedProp.Add(new DescLine(str[0], poisontot[9]));
                listTodelete.Add(poisontot[0]);
                listTodelete.Add(poisontot[3]);
                listTodelete.Add(poisontot[6]);
            }
            else if (poisontot[0] >= 0 && poisontot[6] >= 0)
            {
                // Min-only poison uses fixed pieces with no tbl lookup.
                str2 = new string[] { "+", " to minimum poison damage over ", " seconds" };

                a = (poisontot[1] != poisontot[2] ? "(" + Math.Floor(((double)poisontot[1] / 256) * poisontot[7] / 25) + " to " + Math.Floor(((double)poisontot[2] / 256) * poisontot[7] / 25) + ")" : Math.Floor(((double)poisontot[2] / 256) * poisontot[7] / 25).ToString());
                string time = (poisontot[7] != poisontot[8] ? "(" + (poisontot[7] / 25) + " to " + (poisontot[8] / 25) + ")" : (poisontot[7] / 25).ToString());

                renderedProp.Add(new DescLine(str2[0] + a + str2[1] + time + str2[2], poisontot[9]));
                listTodelete.Add(poisontot[0]);
                listTodelete.Add(poisontot[6]);
            }

            else if (poisontot[3] >= 0 && poisontot[6] >= 0)
            {
                // Max-only poison renders with priority 0, since only poisonmindam sets [9].
                str2 = new string[] { "+", " to maximum poison damage over ", " seconds" };

                a = (poisontot[4] != poisontot[5] ? "(" + Math.Floor(((double)poisontot[4] / 256) * poisontot[7] / 25) + " to " + Math.Floor(((double)poisontot[5] / 256) * poisontot[7] / 25) + ")" : Math.Floor(((double)poisontot[4] / 256) * poisontot[7] / 25).ToString());
                string time = (poisontot[7] != poisontot[8] ? "(" + (poisontot[7] / 25) + " to " + (poisontot[8] / 25) + ")" : (poisontot[7] / 25).ToString());

                renderedProp.Add(new DescLine(str2[0] + a + str2[1] + time + str2[2], poisontot[9]));
                listTodelete.Add(poisontot[3]);
                listTodelete.Add(poisontot[6]);
            }
            else if (poisontot[0] >= 0)
            {
                // A lone damage end without length is removed and prints nothing.
                listTodelete.Add(poisontot[0]);
            }
            else if (poisontot[3] >= 0)
            {
                listTodelete.Add(poisontot[3]);
            }

            // Indices are removed in ascending order, minus the count of earlier removals, since
            // each removal shifts later lines left: [2, 5] removes 2, then 4. Each damage stat
            // name fills its own slot, so the indices are distinct.
            listTodelete.Sort();
            for (int i = 0; i < listTodelete.Count; i++)
            {
                props.RemoveAt(listTodelete[i] - i);
            }
            string s = "";
            // opparam lives outside the loop. A stat whose op is not 2, 4 or 5 formats with the
            // value an earlier stat in this call set, or with 0.
            int opparam = 0;

            for (int i = 0; i < props.Count; i++)
            {
                s = "";

                // ii and pr, declared in the first section, belong to the whole switch block,
                // which is why later sections assign them without declaring them.
                switch (props[i].func)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 8:
                    case 9:
                    case 13:
                    case 15:
                    case 16:
                    case 17:
                        // Plain numeric kinds: unknown stats and lines that are zero at both ends
                        // print nothing and add no bonus.
                        if (!iscTable.table.ContainsKey(props[i].stat))
                        {
                            break;
                        }

                        ItemStatCostItem ii = iscTable.table[props[i].stat];
                        if (props[i].min == 0 && props[i].max == 0)
                        {
                            break;
                        }

                        // Some stats also change the item's stat rows. Flat defense adds to the
                        // min-end columns 4 and 5 and the max-end columns 6 and 7 alike, so +20 on
                        // a 100-120 base shows 120 To 140.
                        if (props[i].stat == "armorclass")
                        {
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 5] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 7] += props[i].max;
                        }

                        else if (props[i].stat == "item_armor_percent")
                        {
                            // Percent defense replaces the base range with base max + 1 at both
                            // ends and adds to the percent columns. A 100-120 base with +50%
                            // becomes floor(121 * 150 / 100) = 181.
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 0] = itemDesc.itemStatsNum[(int)ItemDesc.IDesc.Def, 1] + 1;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 1] = itemDesc.itemStatsNum[(int)ItemDesc.IDesc.Def, 1] + 1;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 2] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 3] += props[i].max;

                        }

                        else if (props[i].stat == "maxdurability")
                        {
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 5] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 7] += props[i].max;

                        }

                        else if (props[i].stat == "item_extra_stack")
                        {
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Stack, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Stack, 5] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Stack, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Stack, 7] += props[i].max;

                        }

                        else if (props[i].stat == "item_req_percent")
                        {
                            // Requirement percent scales both the strength and dexterity
                            // requirements, so -20 turns 100 into 80.
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.ReqDex, 2] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.ReqDex, 3] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.ReqStr, 2] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.ReqStr, 3] += props[i].max;

                        }

                        else if (props[i].stat == "toblock")
                        {
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.CtB, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.CtB, 5] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.CtB, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.CtB, 7] += props[i].max;

                        }

                        // Loose min or max damage stats left after pairing add only to their own
                        // end of the three damage rows. Func 13 adds durability percent.
                        if (props[i].func == 5)
                        {

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 5] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 5] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 4] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 5] += props[i].max;

                        }

                        else if (props[i].func == 6)
                        {
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 7] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 7] += props[i].max;

                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 6] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 7] += props[i].max;
                        }

                        else if (props[i].func == 13)
                        {
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 2] += props[i].min;
                            itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 3] += props[i].max;
                        }

                        // opparam, used by descfuncs 6 to 9 as the exponent of a 2^opparam
                        // divisor, is taken from stats whose op is 2, 4 or 5.
                        if (ii.op == 2 || ii.op == 4 || ii.op == 5)
                        {
                            opparam = ii.opparam;
                        }

                        // When a group's counter has reached 0, its surviving stat is rendered
                        // with the group description fields, so one line stands for the whole
                        // group.
                        if (ii.dgrp > 0 && l_num[ii.dgrp] == 0)
                        {
                            s = FormatStat(props[i].param, props[i].min, props[i].max, ii.dgrpfunc, ii.dgrpval, ii.dgrpstrpos, ii.dgrpstrneg, ii.dgrpstr2, opparam);
                        }

                        else
                        {
                            s = FormatStat(props[i].param, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, ii.descstr2, opparam);
                        }

                        int pr = ii.descpriority;

                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;
                    // Enhanced damage has no stat entry. It adds to the percent columns of all
                    // three damage rows and gets a fixed priority of 300. A range whose ends sum
                    // to 0 or less is skipped.
                    case 7:
                        if (props[i].min + props[i].max <= 0)
                        {
                            break;
                        }

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 2] += props[i].min;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 3] += props[i].max;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 2] += props[i].min;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 3] += props[i].max;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 2] += props[i].min;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 3] += props[i].max;

                        b = (tbl.table.ContainsKey("strModEnhancedDamage") ? tbl.table["strModEnhancedDamage"].Replace("\\n", "") : "Enhanced Damage");

                        // A plus sign is added unless both ends are negative, in which case the
                        // number carries its own minus. 100-150 gives "+100-150% Enhanced Damage"
                        // with the fallback text.
                        string separator = (props[i].min < 0 && props[i].max < 0) ? "" : "+";

                        if (props[i].min != props[i].max)
                            renderedProp.Add(new DescLine(separator + props[i].min + "-" + props[i].max + "% " + b, 300));
                        else
                            renderedProp.Add(new DescLine(separator + props[i].max + "% " + b, 300));
                        break;
                    // Skill-tab bonus: the parameter encodes class and tab as class number * 3 +
                    // tab, so it must be at least 0 and below three times the class count.
                    // Parameter 7 picks class 2, tab index 1, which is skillTab2.
                    case 10:
                        if (!iscTable.table.ContainsKey(props[i].stat) || !Int32.TryParse(props[i].param, out pr) || (props[i].min == 0 && props[i].max == 0) || pr < 0 || pr >= (charStatsTable.table.Count * 3))
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        foreach (KeyValuePair<string, CharStatsItem> csi in charStatsTable.table)
                        {
                            // If no class has that number, s stays empty and the tab text passed
                            // on is empty.
                            if (Math.Floor((double)pr / 3) == csi.Value.num)
                            {
                                switch (pr % 3)
                                {
                                    case 0: s = csi.Value.skillTab1; break;
                                    case 1: s = csi.Value.skillTab2; break;
                                    case 2: s = csi.Value.skillTab3; break;
                                }
                                break;
                            }
                        }
                        pr = ii.descpriority;

                        s = FormatStat(props[i].param, props[i].min, props[i].max, ii.descfunc, ii.descval, s, s, ii.descstr2, opparam);
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;

                    // The parameter is either a skill row number or a skill name. Name lookup goes
                    // through the static SkillsTable.name2search read by the NameIs predicate, so
                    // that field must be set just before Find. A skill without description text
                    // prints nothing.
                    case 11:
                        if (!iscTable.table.ContainsKey(props[i].stat))
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        if (Int32.TryParse(props[i].param, out pr))
                        {
                            s = skillsTable.list.Count > pr && pr >= 0 ? skillsTable.list[pr].skilldesc : "";
                        }
                        else
                        {
                            SkillsTable.name2search = props[i].param;
                            skillComp = skillsTable.list.Find(SkillsTable.NameIs);
                            s = skillComp == null ? "" : skillComp.skilldesc;
                        }

                        if (s == "")
                        {
                            break;
                        }

                        pr = ii.descpriority;
                        s = FormatStat(s, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, ii.descstr2, opparam);
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;

                    // The parameter is the skill level and must be 1 or more, while min and max
                    // are skill row numbers. A single row names that skill. A range checks whether
                    // every skill in it, up to the last row, shares a class, and uses that class's
                    // class-only text, or "(Class Only)" when the classes differ.
                    case 12:
                        if (!iscTable.table.ContainsKey(props[i].stat) || !Int32.TryParse(props[i].param, out pr) || pr < 1)
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        if (props[i].min == props[i].max)
                        {
                            if (props[i].max >= skillsTable.list.Count)
                            {
                                break;
                            }

                            s = skillsTable.list[props[i].min].skilldesc;

                            s = FormatStat(s, pr, pr, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, charStatsTable.table.ContainsKey(skillsTable.list[props[i].min].charclass) ? charStatsTable.table[skillsTable.list[props[i].min].charclass].classOnly : "", opparam);
                        }
                        else
                        {
                            if (props[i].min >= skillsTable.list.Count)
                            {
                                break;
                            }

                            string sk = skillsTable.list[props[i].min].charclass;

                            for (int k = props[i].min + 1; k <= Math.Min(props[i].max, skillsTable.list.Count - 1); k++)
                            {
                                if (sk != skillsTable.list[k].charclass)
                                {
                                    sk = "";
                                    break;
                                }
                            }

                            s = sk == "" ? "(Class Only)" : charStatsTable.table.ContainsKey(sk) ? charStatsTable.table[sk].classOnly : "";
                            s = FormatStat((pr).ToString(), props[i].min, props[i].max, ii.descfunc, ii.descval, s, s, s, opparam);

                        }

                        pr = ii.descpriority;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;

                    case 14:
                        if (props[i].min == 0 && props[i].max == 0)
                        {
                            break;
                        }

                        // Socket counts are capped at the item's inventory cell count when that
                        // count is 0 or more, and the cap changes the line itself. The text uses
                        // the value-after form with descval 2, such as "Socketed (1-3) " with the
                        // fallback text.
                        if (itemDesc.invcasenbr >= 0)
                        {
                            props[i].min = Math.Min(props[i].min, itemDesc.invcasenbr);
                            props[i].max = Math.Min(props[i].max, itemDesc.invcasenbr);
                        }

                        b = (tbl.table.ContainsKey("Socketable") ? tbl.table["Socketable"] : "Socketed");
                        s = FormatStat(props[i].param, props[i].min, props[i].max, 3, 2, b, b, "", opparam);

                        pr = 0;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;

                    // Like the single-skill case 11, but without the early exit; FormatStat itself
                    // returns empty when its rules say so.
                    case 19:
                        if (!iscTable.table.ContainsKey(props[i].stat))
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        if (Int32.TryParse(props[i].param, out pr))
                        {
                            s = skillsTable.list.Count > pr && pr >= 0 ? skillsTable.list[pr].skilldesc : "";
                        }
                        else
                        {
                            SkillsTable.name2search = props[i].param;
                            skillComp = skillsTable.list.Find(SkillsTable.NameIs);
                            s = skillComp == null ? "" : skillComp.skilldesc;
                        }

                        s = FormatStat(s, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, ii.descstr2, opparam);

                        pr = ii.descpriority;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;

                    case 20:
                        // Indestructible hides the durability row even when its stat is not in the
                        // stat cost table.
                        itemDesc.itemStatsDisp[(int)ItemDesc.IDesc.Dur] = false;
                        if (!iscTable.table.ContainsKey(props[i].stat))
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];

                        s = FormatStat(props[i].param, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, ii.descstr2, opparam);

                        pr = ii.descpriority;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }

                        break;

                    case 21:
                        // Skills-for-class bonus: val is the class number and must lie between 0
                        // and the class count - 1. The class key is found by number. If no class
                        // carries that number, s stays empty and the lookup in the next step
                        // throws KeyNotFoundException, so class numbers must cover that range.
                        if (!iscTable.table.ContainsKey(props[i].stat) || (props[i].min == 0 && props[i].max == 0) || props[i].val < 0 || props[i].val >= charStatsTable.table.Count)
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        foreach (KeyValuePair<string, CharStatsItem> csi in charStatsTable.table)
                        {
                            if (props[i].val == csi.Value.num)
                            {
                                s = csi.Key;
                                break;
                            }
                        }

                        s = FormatStat(charStatsTable.table[s].skillAll, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, ii.descstr2, opparam);
                        pr = ii.descpriority;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }

                        break;
                    // Like case 11, but the class-only text of the skill's class is added. The
                    // skill row is looked up again with pr as a list index, and after a name
                    // lookup pr is the skill's id, so ids must equal row positions for that path.
                    case 22:
                        if (!iscTable.table.ContainsKey(props[i].stat))
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        if (Int32.TryParse(props[i].param, out pr))
                        {
                            if (skillsTable.list.Count <= pr || pr < 0)
                            {
                                break;
                            }

                            s = skillsTable.list[pr].skilldesc;
                        }
                        else
                        {
                            SkillsTable.name2search = props[i].param;
                            skillComp = skillsTable.list.Find(SkillsTable.NameIs);
                            if (skillComp == null)
                            {
                                break;
                            }
                            s = skillComp.skilldesc;
                            pr = skillComp.id;
                        }

                        s = FormatStat(s, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, charStatsTable.table.ContainsKey(skillsTable.list[pr].charclass) ? charStatsTable.table[skillsTable.list[pr].charclass].classOnly : "", opparam);
                        pr = ii.descpriority;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;

                    // Ethereal adds 50 percent to defense, all damage rows and durability, plus 1
                    // flat durability at both ends. A 20 durability base shows floor(20 * 150 /
                    // 100) + 1 = 31.
                    case 23:
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 2] += 50;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Def, 3] += 50;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 2] += 50;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg1, 3] += 50;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 2] += 50;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dmg2, 3] += 50;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 2] += 50;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.DmgT, 3] += 50;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 2] += 50;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 3] += 50;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 4] += 1;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 5] += 1;

                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 6] += 1;
                        itemDesc.itemStatsNumNew[(int)ItemDesc.IDesc.Dur, 7] += 1;

                        s = (tbl.table.ContainsKey("X-ETH") ? tbl.table["X-ETH"] : "Ethereal (Cannot be Repaired).");
                        renderedProp.Add(new DescLine(s, 0));
                        break;


                    // Monster-related stats. For damage or attack versus a monster type, the
                    // parameter is a type number or a type name. For reanimate, it is a monster
                    // row number or an id found through the static MonStatsTable.id2search. Any
                    // other stat, state included, leaves s empty and prints nothing.
                    case 24:
                        if (!iscTable.table.ContainsKey(props[i].stat))
                        {
                            break;
                        }

                        ii = iscTable.table[props[i].stat];
                        if (props[i].min == 0 && props[i].max == 0)
                        {
                            break;
                        }

                        pr = int.TryParse(props[i].param, out pr) ? pr : -1;

                        switch (props[i].stat)
                        {
                            case "state": break;
                            case "damage_vs_montype":
                            case "attack_vs_montype": s = ((pr >= 0) ? (monTypeTable.tableN.ContainsKey(pr) ? monTypeTable.tableN[pr] : "") : ((monTypeTable.table.ContainsKey(props[i].param)) ? monTypeTable.table[props[i].param] : "")); break;
                            case "item_reanimate":
                                if (pr >= 0)
                                {
                                    s = monstatsTable.list.Count > pr ? monstatsTable.list[pr].namestr : "";
                                }
                                else
                                {
                                    MonStatsTable.id2search = props[i].param;
                                    MonStatsItem monster = monstatsTable.list.Find(MonStatsTable.IdIs);
                                    s = monster == null ? "" : monster.namestr;
                                }
                                break;

                            default: break;
                        }

                        if (s == "")
                        {
                            break;
                        }

                        // When a group's counter has reached 0, these stats use the group text
                        // too.
                        s = (ii.dgrp > 0 && l_num[ii.dgrp] == 0) ? FormatStat(s, props[i].min, props[i].max, ii.dgrpfunc, ii.dgrpval, ii.dgrpstrpos, ii.dgrpstrneg, ii.dgrpstr2, opparam) : FormatStat(s, props[i].min, props[i].max, ii.descfunc, ii.descval, ii.descstrpos, ii.descstrneg, ii.descstr2, opparam);
                        pr = ii.descpriority;
                        if (s != "")
                        {
                            renderedProp.Add(new DescLine(s, pr));
                        }
                        break;
                }
            }

            // DescLine's ordering decides the final line order, and lines whose render is false
            // are dropped.
            renderedProp.Sort();

            foreach (DescLine dl in renderedProp)
            {
                if (dl.render)
                {
                    text.Append(dl.desc + "\r\n");
                }
            }

            // Doubled percent signs from templates become single. The result has no trailing CRLF,
            // which the set code relies on when labelling the last line.
            return text.ToString().Replace("%%", "%").TrimEnd();
        }


        /// <summary>
        /// Builds one stat line from a value range and description settings: descfunc picks how the
        /// numbers look, and descval picks the order of number and text. The sign is taken from the
        /// inputs, and the values are then shown as absolute numbers.
        /// </summary>
        public string FormatStat(string para1, int min, int max, int descfunc, int descval, string descstrpos, string descstrneg, string descstr2, int opparam)
        {
            // There is nothing to show when both ends are 0 and there is no parameter text.
            if (min == max && min == 0 && para1 == "")
                return "";

            string ss = "";
            // The positive text is used only when max > 0, so max 0 with a non-zero min takes the
            // negative text. The sign is "-" only when both ends are negative, so -5 to -3 prints
            // "-(5-3)".
            string str = max > 0 ? descstrpos : descstrneg;
            string str3 = "";
            string ssign = min < 0 && max < 0 ? "-" : "+";

            min = Math.Abs(min);
            max = Math.Abs(max);

            string[] str2;
            int pr;
            string per = "";
            // The per-unit suffix is the text after the last "Based on ", with closing brackets
            // trimmed: "(Based on Character Level)" gives " (per Character Level)".
            if (descstr2 != "")
            {
                str2 = descstr2.Split(new string[] { "Based on " }, StringSplitOptions.None);
                per = " (per " + str2[str2.Length - 1].TrimEnd(')') + ")";
            }

            switch (descfunc)
            {
                // Funcs 1 to 4 are plain forms: a signed value, a percent, a bare value and a
                // signed percent. Func 12 behaves like 1.
                case 1: ss = (min == max ? ssign + max : ssign + "(" + min + "-" + max + ")"); break;
                case 2: ss = (min == max ? max + "%" : "(" + min + "-" + max + ")" + "%"); break;
                case 3: ss = (min == max ? max.ToString() : "(" + min + "-" + max + ")"); break;
                case 4: ss = (min == max ? ssign + max + "%" : ssign + "(" + min + "-" + max + ")" + "%"); break;
                // Divides by 1.28 and rounds up, so 100 gives 79%.
                case 5: ss = (min == max ? Math.Ceiling(max / 1.28) + "%" : "(" + Math.Ceiling(min / 1.28) + "-" + Math.Ceiling(max / 1.28) + ")" + "%"); break;
                // Funcs 6 to 9 divide by 2^opparam and keep the fraction, so 12 with opparam 3
                // gives 1.5. They then add the per-unit suffix and use descstr2 as trailing text.
                // Func 6 is signed, 7 a percent, 8 a signed percent and 9 bare.
                case 6: ss = (min == max ? ssign + (double)max / (1 << opparam) + per : ssign + "(" + (double)min / (1 << opparam) + "-" + (double)max / (1 << opparam) + ")" + per); str3 = descstr2; break;
                case 7: ss = (min == max ? (double)max / (1 << opparam) + "%" + per : "(" + (double)min / (1 << opparam) + "-" + (double)max / (1 << opparam) + ")" + "%" + per); str3 = descstr2; break;
                case 8: ss = (min == max ? ssign + (double)max / (1 << opparam) + "%" + per : ssign + "(" + (double)min / (1 << opparam) + "-" + (double)max / (1 << opparam) + ")" + "%" + per); str3 = descstr2; break;
                case 9: ss = (min == max ? (double)max / (1 << opparam) + per : "(" + (double)min / (1 << opparam) + "-" + (double)max / (1 << opparam) + ")" + per); str3 = descstr2; break;
                case 10: ss = (min == max ? Math.Ceiling(max / 1.28) + "%" + per : "(" + Math.Ceiling(min / 1.28) + "-" + Math.Ceiling(max / 1.28) + ")" + "%" + per); str3 = descstr2; break;
                // Repair rate: min and 100 are both divided by their greatest common divisor, so 5
                // prints "Repairs 1 Durability in 20 Seconds" with the fallback pieces. It returns
                // directly, and a template that does not split into three pieces is returned
                // without numbers.
                case 11:
                    str2 = tbl.table.ContainsKey("ModStre9u") ? tbl.table["ModStre9u"].Split(sep, 3, StringSplitOptions.None) : new string[] { "Repairs ", " Durability in ", " Seconds" }; return (str2.Length == 3 ? (str2[0] + min / GCD(min, 100) + str2[1] + 100 / GCD(min, 100) + str2[2]) : String.Concat(str2));
                case 12: ss = (min == max ? ssign + max : ssign + "(" + min + "-" + max + ")"); break;
                // Func 13 uses para1 as the text instead of the description string.
                case 13: ss = (min != max ? "+(" + min + "-" + max + ")" : "+" + max); str = para1; break;
                // Func 14 puts the value at the first placeholder of the text. A text without a
                // placeholder is returned unchanged, with no number.
                case 14: str2 = str.Split(sep, 2, StringSplitOptions.None); string chance = (min != max ? "+(" + min + "-" + max + ")" : "+" + max); return (str2.Length == 2 ? str2[0] + chance + str2[1] : str);
                // Func 15 needs a non-zero min and max, a parameter, and a text with three
                // placeholders, which min, max and para1 fill in order. Otherwise the result is
                // empty, or the raw text when the placeholders do not match.
                case 15: return ((min == 0 || max == 0 || para1 == "") ? "" : ((str2 = str.Split(sep, 4, StringSplitOptions.None)).Length == 4 ? str2[0] + min + str2[1] + max + str2[2] + para1 + str2[3] : str));
                // Func 16 fills a value or range, then para1, into a two-placeholder text. It is
                // empty only when both ends are 0 or para1 is empty.
                case 16: return ((min == 0 && max == 0 || para1 == "") ? "" : ((str2 = str.Split(sep, 3, StringSplitOptions.None)).Length == 3 ? str2[0] + (min == max ? max.ToString() : "(" + min + "-" + max + ")") + str2[1] + para1 + str2[2] : str));
                // Func 20 always prints a minus, since the values are absolute by now. Funcs 22
                // and 23 put para1 after the value.
                case 20: ss = (min == max ? "-" + max + "%" : "-(" + min + "-" + max + ")%"); break;
                case 22: ss = (min == max ? "+" + max + "%" : "+(" + min + "-" + max + ")%"); str3 = para1; break;
                case 23: ss = (min == max ? max + "%" : "(" + min + "-" + max + ")%"); str3 = para1; break;
                // Charge-style form: max 5, min 20 and para1 "X" give "Level 5 X (20 Charges)".
                // The result is empty when either end is 0 or para1 is empty.
                case 24: return ((min == 0 || max == 0 || para1 == "") ? "" : "Level " + max + " " + para1 + " (" + min + " Charges)");
                // A numeric parameter means a random skill from a range. A name gives "+n To name"
                // followed by the class text, with descval forced to 1 so the value comes first.
                // Func 28 is the same without the class text.
                case 27:
                    if (Int32.TryParse(para1, out pr))
                    {
                        return "+" + pr + " To Random Skill (" + min + "-" + max + ") " + str;
                    }
                    if (para1 == "" || (min == 0 && min == max))
                    {
                        return "";
                    }
                    ss = (min == max ? "+" + max : "+(" + min + "-" + max + ")");
                    str = "To " + para1;
                    str3 = descstr2 != "" ? descstr2 : "(Class Only)";
                    descval = 1;
                    break;
                case 28:
                    if (Int32.TryParse(para1, out pr))
                    {
                        return "+" + pr + "To Random Skill (" + min + "-" + max + ")";
                    }
                    if (para1 == "" || (min == 0 && min == max))
                    {
                        return "";
                    }
                    ss = (min == max ? "+" + max : "+(" + min + "-" + max + ")");
                    str = "To " + para1;
                    descval = 1;
                    break;
                // Unlisted descfuncs produce no line.
                default: return "";
            }

            // descval 1 puts the value before the text, 2 after it, and 0 omits it. The pieces are
            // joined with single spaces, so an empty trailing piece leaves a trailing space that
            // only GetDesc's final TrimEnd, on the last line, removes.
            switch (descval)
            {
                case 1: return ss + " " + str + " " + str3;
                case 2: return str + " " + ss + " " + str3;
                case 0: return str + " " + str3;
                default: return "";
            }
        }

        /// <summary>
        /// Compares two skill references, each either a row id or a name. Equal strings match at
        /// once. Two numbers match when numerically equal, so "010" equals "10". A number and a
        /// name match when the skill with that id has exactly that name. Two different names never
        /// match.
        /// </summary>
        public bool SameSkill(string sk1, string sk2)
        {
            if (sk1 == sk2) { return true; }

            int x1, x2;
            SkillsItem sk;

            if (Int32.TryParse(sk1, out x1))
            {
                if (Int32.TryParse(sk2, out x2))
                {
                    return x1 == x2;
                }
                else
                {
                    // The id lookup is a binary search with a probe SkillsItem. skillsTable.list
                    // must be sorted in the order SkillsItem compares by; otherwise an id that is
                    // present can be missed.
                    sk = new SkillsItem(); sk.id = x1;
                    x2 = skillsTable.list.BinarySearch(sk);
                    return (x2 >= 0 && skillsTable.list[x2].name == sk2);
                }
            }
            else if (Int32.TryParse(sk2, out x2))
            {
                sk = new SkillsItem(); sk.id = x2;
                x2 = skillsTable.list.BinarySearch(sk);
                return (x2 >= 0 && skillsTable.list[x2].name == sk1);
            }
            else { return false; }
        }

        /// <summary>
        /// Euclid's algorithm by repeated remainders: GCD(12, 100) goes from 12,100 to 100,12 to
        /// 12,4 to 4,0 and returns 4.
        /// </summary>
        public static int GCD(int a, int b)
        {
            while (b != 0)
            {
                int rest = a % b;
                a = b;
                b = rest;
            }

            // Returns 1 instead of 0 when both inputs are 0, so callers can divide by the result.
            return a != 0 ? a : 1;
        }
    }
}
