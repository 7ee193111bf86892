/*
 * Models item-type codes as nodes of a graph, each with up to two parents and any number of
 * children, and tracks check and verify flags on each node. Checking climbs to a parent only once
 * every child of that parent is checked, while unchecking clears a node and all its ancestors; the
 * recursive variants also walk the children. The toVerify flag doubles as a visit marker: the
 * Set…Rec aggregators process only nodes whose flag is set and clear it as they go, so callers
 * must mark the nodes before each pass. Socket flags, flags, maximum socket count and descriptions
 * are folded up from children, while class data is inherited from parents.
 */
using System;
using System.Collections.Generic;

namespace MedianRSU
{
	class ItemType : IEquatable<ItemType>, IComparable<ItemType>
	{
		private string code;
		private bool check;
		private bool toVerify;

		private bool gemSocketWeapon;
		private bool gemSocketArmor;
		private bool gemSocketShield;
		private bool multiGemSocket;
		private int maxSocket;

		private string classCode;
		private string classDesc;
		private string className;

		private byte classFlag;
		private byte classFlagSelf;

		/// <summary>
		/// Up to two parent slots; null entries are skipped by every upward walk.
		/// </summary>
		public ItemType[] parent = new ItemType[2];
		/// <summary>
		/// Child links; an empty list marks a leaf, as tested by SHasNoChildren.
		/// </summary>
		public List<ItemType> children = new List<ItemType>();

		private string desc;

		private Tools.Flags flag;
		private Tools.Flags flagSelf;

		public ItemType(string s)
		{
			code = s;
		}

		/// <summary>
		/// Equality and ordering use only the code, so two distinct nodes with the same code
		/// compare as equal.
		/// </summary>
		public bool Equals(ItemType other)
		{
			return code.Equals(other.code);
		}

		public int CompareTo(ItemType comparee)
		{
			return code.CompareTo(comparee.code);
		}

		public static void SCheck(ItemType itemType)
		{
			itemType.check = true;
		}

		public static void SUnCheck(ItemType itemType)
		{
			itemType.check = false;
		}

		public static void SNotToVerify(ItemType itemType)
		{
			itemType.toVerify = false;
		}

		public static void SToVerify(ItemType itemType)
		{
			itemType.toVerify = true;
		}

		public static bool SIsChecked(ItemType itemType)
		{
			return itemType.check;
		}

		public static bool SIsToVerify(ItemType itemType)
		{
			return itemType.toVerify;
		}

		public static bool SIsMultiGemSocket(ItemType itemType)
		{
			return itemType.multiGemSocket;
		}

		public static bool SIsGemSocketArmor(ItemType itemType)
		{
			return itemType.gemSocketArmor;
		}

		public static bool SIsGemSocketWeapon(ItemType itemType)
		{
			return itemType.gemSocketWeapon;
		}

		public static bool SIsGemSocketShield(ItemType itemType)
		{
			return itemType.gemSocketShield;
		}

		public static bool SHasNoChildren(ItemType itemType)
		{
			return itemType.children.Count == 0;
		}

		/// <summary>
		/// Returns the charm name for the four charm codes, otherwise searches the parents depth
		/// first and returns the first non-empty name found, or "" when no ancestor matches.
		/// </summary>
		public static string SIsCharm(ItemType itemType)
		{
			if(itemType.code == "scha")
				return ("Small Charm");
			else if(itemType.code == "mcha")
				return ("Medium Charm");
			else if(itemType.code == "lcha")
				return ("Large Charm");
			else if(itemType.code == "char")
				return ("Charm");

			for(int i = 0; i < itemType.parent.Length; i++)
			{
				if(itemType.parent[i] != null)
				{
					string name = SIsCharm(itemType.parent[i]);
					if(name != "")
						return (name);
				}
			}
			return ("");
		}

		/// <summary>
		/// Only checked nodes that have children and a multi-socket flag are unchecked, and the
		/// uncheck also clears all their ancestors.
		/// </summary>
		public static void UnCheckUpIfMultiGem(ItemType itemType)
		{
			if(itemType.check && itemType.multiGemSocket && itemType.children.Count > 0)
			{
				itemType.UnCheckUp();
			}
		}

		/// <summary>
		/// A checked node whose maxSocket is below max is unchecked together with its ancestors and
		/// its whole subtree; for example, maxSocket 2 with max 3 unchecks it.
		/// </summary>
		public static void UnCheckRecIfLowSocket(ItemType itemType, int max)
		{
			if(itemType.check && itemType.maxSocket < max)
			{
				itemType.UnCheckRecursive();
			}
		}

		/// <summary>
		/// Marks this node checked and to be verified, then checks each parent whose children are
		/// now all checked, so a parent is checked by its last child to be checked; an already
		/// checked node stops the climb.
		/// </summary>
		public void CheckUp()
		{
			if(!check)
			{
				check = true;
				toVerify = true;
				for(int i = 0; i < parent.Length; i++)
				{
					if(parent[i] != null)
					{
						bool ok = true;
						for(int j = 0; j < parent[i].children.Count; j++)
						{
							if(!parent[i].children[j].check)
							{
								ok = false;
								break;
							}
						}
						if(ok)
							parent[i].CheckUp();
					}
				}
			}
		}

		/// <summary>
		/// Checks this node and its ancestors first, then every descendant; a shared descendant
		/// reached through two parents is visited twice, but CheckUp does nothing the second time.
		/// </summary>
		public void CheckRecursive()
		{
			CheckUp();
			for(int i = 0; i < children.Count; i++)
			{
				children[i].CheckRecursive();
			}
		}

		/// <summary>
		/// Clears check and toVerify on this node and every ancestor; the climb stops at any node
		/// that is already unchecked.
		/// </summary>
		public void UnCheckUp()
		{
			if(check)
			{
				check = false;
				toVerify = false;
				for(int i = 0; i < parent.Length; i++)
				{
					if(parent[i] != null)
					{
						parent[i].UnCheckUp();
					}
				}
			}
		}

		public void UnCheckRecursive()
		{
			UnCheckUp();
			for(int i = 0; i < children.Count; i++)
			{
				children[i].UnCheckRecursive();
			}
		}

		/// <summary>
		/// Clears toVerify on this node and its ancestors, stopping at the first node already
		/// cleared.
		/// </summary>
		public void UnVerifyUp()
		{
			if(toVerify)
			{
				toVerify = false;
				for(int i = 0; i < parent.Length; i++)
				{
					if(parent[i] != null)
					{
						parent[i].UnVerifyUp();
					}
				}
			}
		}

		/// <summary>
		/// Clears toVerify downward; a child is visited only when its parent was still marked, so
		/// an unmarked node shields its subtree.
		/// </summary>
		public void UnVerifyRecursive()
		{
			if(toVerify)
			{
				toVerify = false;
				for(int i = 0; i < children.Count; i++)
				{
					children[i].UnVerifyRecursive();
				}
			}
		}

		/// <summary>
		/// Clears this node's mark, then climbs to each still-marked parent only when none of that
		/// parent's children remain marked, so a parent is cleared by its last marked child.
		/// </summary>
		public void UnVerifyRecursiveLookUp()
		{
			if(toVerify)
			{
				toVerify = false;
				for(int i = 0; i < parent.Length; i++)
				{
					if(parent[i] != null && parent[i].toVerify)
					{
						bool ok = true;
						for(int j = 0; j < parent[i].children.Count; j++)
						{
							if(parent[i].children[j].toVerify)
							{
								ok = false;
								break;
							}
						}
						if(ok)
							parent[i].UnVerifyRecursiveLookUp();
					}
				}
			}
		}

		/// <summary>
		/// Clears marks upward with the children rule and then downward through the subtree,
		/// starting only from a marked node.
		/// </summary>
		public void UnVerifyRecursiveLook()
		{
			if(toVerify)
			{
				UnVerifyRecursiveLookUp();
				for(int i = 0; i < children.Count; i++)
				{
					children[i].UnVerifyRecursiveLook();
				}
			}
		}

		/// <summary>
		/// Follows the first marked parent at each level and returns the highest node reached, or
		/// this node when no parent is marked.
		/// </summary>
		public ItemType FirstParent()
		{
			for(int i = 0; i < parent.Length; i++)
			{
				if(parent[i] != null && parent[i].toVerify)
				{
					return (parent[i].FirstParent());
				}
			}
			return (this);
		}

		/// <summary>
		/// Post-order fold: each marked child is processed before its flags are ORed into the
		/// parent, so a parent gets the union of all its descendants' flags.
		/// </summary>
		public static void SetFlagRec(ItemType itemType)
		{
			if(itemType.toVerify)
			{
				for(int i = 0; i < itemType.children.Count; i++)
				{
					SetFlagRec(itemType.children[i]);
					itemType.flag |= itemType.children[i].flag;
				}
				itemType.toVerify = false;
			}
		}

		public static void SetGemSocketRec(ItemType itemType)
		{
			if(itemType.toVerify)
			{
				for(int i = 0; i < itemType.children.Count; i++)
				{
					SetGemSocketRec(itemType.children[i]);
					itemType.gemSocketArmor |= itemType.children[i].gemSocketArmor;
					itemType.gemSocketShield |= itemType.children[i].gemSocketShield;
					itemType.gemSocketWeapon |= itemType.children[i].gemSocketWeapon;
				}
				// Multi-socket means at least two of the three socket kinds are set; for example,
				// armor and shield without weapon gives true.
				itemType.multiGemSocket = (itemType.gemSocketArmor && itemType.gemSocketShield || itemType.gemSocketArmor && itemType.gemSocketWeapon || (itemType.gemSocketWeapon && itemType.gemSocketShield));
				itemType.toVerify = false;
			}
		}

		/// <summary>
		/// Keeps the largest socket count in the subtree; own 3 with children 4 and 2 gives 4.
		/// </summary>
		public static void SetMaxSocketRec(ItemType itemType)
		{
			if(itemType.toVerify)
			{
				for(int i = 0; i < itemType.children.Count; i++)
				{
					SetMaxSocketRec(itemType.children[i]);
					itemType.maxSocket = Math.Max(itemType.maxSocket, itemType.children[i].maxSocket);
				}
				itemType.toVerify = false;
			}
		}

		/// <summary>
		/// Unlike the other folds, this one walks upward: a node with an empty class code copies
		/// all four class values from the first parent that has, or inherits, a non-empty code.
		/// </summary>
		public static void SetClassRec(ItemType itemType)
		{
			if(itemType.toVerify)
			{
				if(itemType.classCode == "")
				{
					for(int i = 0; i < itemType.parent.Length; i++)
					{
						if(itemType.parent[i] != null)
						{
							SetClassRec(itemType.parent[i]);
							if(itemType.parent[i].classCode != "")
							{
								itemType.classCode = itemType.parent[i].classCode;
								itemType.classDesc = itemType.parent[i].classDesc;
								itemType.className = itemType.parent[i].className;
								itemType.classFlag = itemType.parent[i].classFlag;
								break;
							}
						}
					}
				}
				itemType.toVerify = false;
			}
		}

		/// <summary>
		/// A node with an empty description builds one by joining its children's descriptions with
		/// "/"; a node that already has a description keeps it and its children are not visited.
		/// </summary>
		public static void SetDescRec(ItemType itemType)
		{
			if(itemType.toVerify)
			{
				if(itemType.desc == "")
				{
					for(int i = 0; i < itemType.children.Count; i++)
					{
						SetDescRec(itemType.children[i]);
						itemType.desc = itemType.desc + itemType.children[i].desc + "/";
					}
					// Removes the separator left after the last child, so children "A" and "B"
					// give "A/B".
					itemType.desc = itemType.desc.TrimEnd('/');
				}
				itemType.toVerify = false;
			}
		}

		#region Properties

		public string Code
		{
			get { return (code); }
			set { code = value; }
		}

		public bool GemSocketWeapon
		{
			get { return (gemSocketWeapon); }
			set { gemSocketWeapon = value; }
		}

		public bool GemSocketArmor
		{
			get { return (gemSocketArmor); }
			set { gemSocketArmor = value; }
		}

		public bool GemSocketShield
		{
			get { return (gemSocketShield); }
			set { gemSocketShield = value; }
		}

		public bool MultiGemSocket
		{
			get { return (multiGemSocket); }
			set { multiGemSocket = value; }
		}

		public string ClassCode
		{
			get { return (classCode); }
			set { classCode = value; }
		}

		public string ClassDesc
		{
			get { return (classDesc); }
			set { classDesc = value; }
		}

		public string ClassName
		{
			get { return (className); }
			set { className = value; }
		}

		public byte ClassFlag
		{
			get { return (classFlag); }
			set { classFlag = value; }
		}

		public byte ClassFlagSelf
		{
			get { return (classFlagSelf); }
			set { classFlagSelf = value; }
		}

		public string Desc
		{
			get { return (desc); }
			set { desc = value; }
		}

		public Tools.Flags Flag
		{
			get { return (flag); }
			set { flag = value; }
		}

		public Tools.Flags FlagSelf
		{
			get { return (flagSelf); }
			set { flagSelf = value; }
		}

		public bool Check
		{
			get { return (check); }
			set { check = value; }
		}

		public bool ToVerify
		{
			get { return (toVerify); }
			set { toVerify = value; }
		}

		public int MaxSocket
		{
			get { return (maxSocket); }
			set { maxSocket = value; }
		}
		#endregion
	}
}
