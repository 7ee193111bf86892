/*
 * Builds the item-type hierarchy from the item-type table and the item table: one ItemType per
 * type code, sorted, indexed by code and linked to up to two parents and their children.
 * Gem-socket abilities and socket limits are first gathered from each item whose hasinv is set,
 * then stored on each type along with its description, class data and flag, while types.xml is
 * written in the same loop. Recursive passes on ItemType then run in a fixed order, and the types
 * checked from "boot" and "shld" set bootshieldother on matching items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace MedianRSU
{
   class ItemTypeList
   {
      /// <summary>
      /// Sorted by ItemType's own ordering once Create has run; every BinarySearch below relies on
      /// that order.
      /// </summary>
      public List<ItemType> list = new List<ItemType>();
      /// <summary>
      /// Filled from the sorted list, so a code that appears twice keeps the later ItemType.
      /// </summary>
      public Dictionary<string, ItemType> table = new Dictionary<string, ItemType>();
      public ItemTypeList(ItemTable itemTable,ItemTypeTable itemTypeTable)
      {
         Create(itemTable,itemTypeTable);
      }
      private void Create(ItemTable itemTable,ItemTypeTable itemTypeTable)
      {
         Dictionary<string,ITTItem> dITT = itemTypeTable.table;
         Dictionary<string,ItemItem> dItem = itemTable.table;
         foreach (KeyValuePair<string, ITTItem> kvp in dITT)
            list.Add(new ItemType(kvp.Value.code));
         // Sorting must come before the code table and before any BinarySearch call.
         list.Sort();

         foreach (ItemType it in list)
            table[it.Code] = it;

         //  create table of Itemtypes
         Dictionary<string, int[]> typesGemSocket = new Dictionary<string, int[]>();
         Tools.Flags baseflag = new Tools.Flags(1,0,0,0); 

         foreach (ItemType it in list)
            typesGemSocket[it.Code] = new int[4];
         // Per type code: slots 0 to 2 record the gemapplytype values seen on items, and slot 3
         // keeps the largest socket count.
         foreach (KeyValuePair<string, ItemItem> kvp in dItem)
         {
            if (kvp.Value.hasinv)
            {
               string[] def = {kvp.Value.type,
                               kvp.Value.type2};

               // Both type and type2 contribute; empty codes and codes with no ItemType are
               // skipped.
               for (int i=0;i<def.Length;i++)
                  if (def[i] != "" && typesGemSocket.ContainsKey(def[i]))
                  {
                     // A slot once set to 1 is never reset, so it ends as 1 if any matching item
                     // has gemapplytype equal to that slot number.
                     for (int j = 0; j < 3; j++)
                        if (typesGemSocket[def[i]][j] == 0)
                           typesGemSocket[def[i]][j] = kvp.Value.gemapplytype==j ? 1 : 0;
                     // Sockets are capped by the inventory cell count, then the largest value over
                     // items is kept; gemsocket 6 on a 2x2 item gives min(6,4)=4.
                     typesGemSocket[def[i]][3] = Math.Max(Math.Min(kvp.Value.gemsocket,kvp.Value.invheight*kvp.Value.invwidth),typesGemSocket[def[i]][3]);
                  }
            }
         }

         //  create types.xml
         ItemType itemtype = new ItemType("");
         // Written to the current directory, replacing any existing file.
         using (StreamWriter sw = new StreamWriter("types.xml",false)) 
         {
            XmlTextWriter w = new XmlTextWriter(sw);
            w.Formatting = Formatting.Indented;
            w.Indentation = 0;
            w.IndentChar = ' ';
            w.WriteStartDocument();
            w.WriteStartElement("ITEMTYPESINFO");

            // create child links
            for (int i = 0; i < list.Count; i++)
            {
               String code = list[i].Code;
               itemtype.Code = dITT[code].parent1;
               // The reused probe carries only the code being looked up; a negative result means
               // the parent code has no ItemType, and no link is made.
               int j = list.BinarySearch(itemtype);
               if (j >= 0)
               {
                  list[i].parent[0] =list[j];
                  list[j].children.Add(list[i]);
               }
               itemtype.Code = dITT[code].parent2;
               j = list.BinarySearch(itemtype);
               if (j >= 0)
               {
                  list[i].parent[1] =list[j];
                  list[j].children.Add(list[i]);
               }
               list[i].Desc = dITT[code].desc;
               list[i].ClassCode = dITT[code].classCode;
               list[i].ClassDesc = dITT[code].classDesc;
               list[i].ClassName = dITT[code].className;
               list[i].ClassFlag = dITT[code].classFlag;
               list[i].Flag = baseflag;
               list[i].FlagSelf = baseflag;
               // Each type takes the current flag value and the next type gets it shifted left by
               // one, so the first type has the starting value, the second its shift by one, and
               // so on.
               baseflag <<= 1;
               bool tempsw = list[i].GemSocketWeapon = typesGemSocket[code][0] == 1;
               bool temparm = list[i].GemSocketArmor = typesGemSocket[code][1] == 1;
               bool tempshld = list[i].GemSocketShield = typesGemSocket[code][2] == 1;
               // True when at least two of the three flags are set: weapon and armor give
               // (T)&(T)&(T)=true, weapon alone gives (T)&(T)&(F)=false.
               list[i].MultiGemSocket = (tempsw | temparm) & (tempsw | tempshld) & (temparm | tempshld);
               // The socket count seen on items is further limited by the type table's maxSock.
               list[i].MaxSocket = Math.Min(typesGemSocket[code][3],dITT[code].maxSock);
               list[i].ToVerify = true;

               // save types.xml
               w.WriteStartElement("ITEMTYPE");
               w.WriteAttributeString("Code", list[i].Code);
               w.WriteAttributeString("Flag", list[i].Flag.ToString());
               w.WriteAttributeString("ClassFlag", list[i].ClassFlag.ToString("X2"));
               w.WriteEndElement();
                              
            }
            w.WriteEndElement();
         }
         // recursive
         list.ForEach(ItemType.SetGemSocketRec); 
         // Each recursive pass, starting with the gem socket one just above, is followed by
         // SToVerify before the next; the order is gem socket, max socket, class, flag,
         // description, after all parent links exist.
         list.ForEach(ItemType.SToVerify); 
         list.ForEach(ItemType.SetMaxSocketRec);
         list.ForEach(ItemType.SToVerify); 
         list.ForEach(ItemType.SetClassRec);
         list.ForEach(ItemType.SToVerify); 
         list.ForEach(ItemType.SetFlagRec);
         list.ForEach(ItemType.SToVerify); 
         list.ForEach(ItemType.SetDescRec);

         // bootshield
         itemtype.Code = "boot";
         // The probe is reused; a negative index means there is no "boot" type and this step is
         // skipped.
         int k2 = list.BinarySearch(itemtype);
         if(k2>=0)
         {
            // The checked types are collected and then unchecked at once, so the shld step starts
            // with no marks.
            list[k2].CheckRecursive();
            List<ItemType> checkList = list.FindAll(ItemType.SIsChecked);
            checkList.ForEach(ItemType.SUnCheck);
            // Only the item's type is tested, not type2.
            foreach (KeyValuePair<string, ItemItem> kvp in dItem)
            {
               itemtype.Code = kvp.Value.type;
               if (checkList.Contains(itemtype))
                  kvp.Value.bootshieldother = 1;

            }
         }
         // Runs after the boot step, so an item whose type is checked under both ends with 2.
         itemtype.Code = "shld";
         k2 = list.BinarySearch(itemtype);
         if(k2>=0)
         {
            list[k2].CheckRecursive();
            List<ItemType> checkList = list.FindAll(ItemType.SIsChecked);
            checkList.ForEach(ItemType.SUnCheck);
            foreach (KeyValuePair<string, ItemItem> kvp in dItem)
            {
               itemtype.Code = kvp.Value.type;
               if (checkList.Contains(itemtype))
                  kvp.Value.bootshieldother = 2;

            }
         }
         // Clears the check marks and the verify state on every type.
         list.ForEach(ItemType.SUnCheck);
         list.ForEach(ItemType.SNotToVerify);
      }
   }
}
