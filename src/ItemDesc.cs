/*
 * Item stat data and labels. Each instance holds per-stat number tables sized by IDesc, one row
 * per stat. The static itemStats array holds one label per stat and stays null until SetItemStats
 * has been called with a string table. Every instance shares these labels.
 */
using MedianRSU.Properties;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using Tools;

namespace MedianRSU
{
	internal class ItemDesc 
	{
		/// <summary>
		/// With IDesc.Length = 13, this array is 13×2 and itemStatsNumNew is 13×8. Rows are indexed
		/// by casting an IDesc value to int.
		/// </summary>
		public int[,] itemStatsNum = new int[(int)IDesc.Length,2];
		public int[,] itemStatsNumNew = new int[(int)IDesc.Length,8];
		public bool[] itemStatsDisp = new bool[(int)IDesc.Length];
		/// <summary>
		/// Starts at -1 until a value is assigned.
		/// </summary>
		public int invcasenbr = -1;
		
		/// <summary>
		/// Length must stay last, because its value sizes every per-stat array. A stat added before
		/// it grows all of them.
		/// </summary>
		public enum IDesc {
			Def=0,
			Dmg1,
			Dmg2,
			DmgT,
			ReqLvl,
			ReqStr,
			ReqDex,
			Dur,
			CtB,
			Smt,
			Kick,
			Speed,
			Stack,
			Length
		}
		
		public static String[] itemStats = new String[(int)IDesc.Length];
		
		public static void SetItemStats(Tbl tbl)
		{
			// Each label is taken from the string table when its key is present, and otherwise
			// falls back to the fixed English text. Kick, Speed and Stack always use fixed text.
			itemStats[(int)IDesc.Def]  = tbl.table.ContainsKey("ItemStats1h") ? tbl.table["ItemStats1h"] : "Defense.:";
			itemStats[(int)IDesc.Dmg1] = tbl.table.ContainsKey("ItemStats1l") ? tbl.table["ItemStats1l"] : "One-Hand Damage.:";
			itemStats[(int)IDesc.Dmg2] = tbl.table.ContainsKey("ItemStats1m") ? tbl.table["ItemStats1m"] : "Two-Hand Damage.:";
			itemStats[(int)IDesc.DmgT] = tbl.table.ContainsKey("ItemStats1n") ? tbl.table["ItemStats1n"] : "Throw Damage.:";
			itemStats[(int)IDesc.ReqLvl] = tbl.table.ContainsKey("ItemStats1p") ? tbl.table["ItemStats1p"] : "Required Level.:";
			itemStats[(int)IDesc.ReqStr] = tbl.table.ContainsKey("ItemStats1e") ? tbl.table["ItemStats1e"] : "Required Strength.:"; 
			itemStats[(int)IDesc.ReqDex] = tbl.table.ContainsKey("ItemStats1f") ? tbl.table["ItemStats1f"] : "Required Dexterity.:"; 
			itemStats[(int)IDesc.Dur]    = tbl.table.ContainsKey("ItemStats1d") ? tbl.table["ItemStats1d"] : "Durability.:";
			itemStats[(int)IDesc.CtB]    = tbl.table.ContainsKey("ItemStats1r") ? tbl.table["ItemStats1r"] : "Chance to Block.:";
			itemStats[(int)IDesc.Smt]    = tbl.table.ContainsKey("ItemStats1o") ? tbl.table["ItemStats1o"] : "Smite Damage.:";
			itemStats[(int)IDesc.Kick]   = "Kick Damage:";
			itemStats[(int)IDesc.Speed]  = "Base Weapon Speed:";
			itemStats[(int)IDesc.Stack]  = "Max Stack:";
		}
	}

}
