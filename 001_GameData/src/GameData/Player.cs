/*
 * Holds a player's gold, XP, level, creature armies, spells, items and attribute levels and
 * bonuses. It raises events when these change and round-trips them through Elementary dictionaries
 * for the save system. Total attribute values and army power are cached and recomputed only when a
 * dirty flag is set. The flag is set by attribute writes, equipment changes or army slot changes.
 * Army slots and equipped items hold references to entries of AvailableArmy and Items, and loading
 * re-links them by index or class name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using RalteNex;

namespace GameData
{
	/// <summary>
	/// Holds a fixed array of Player.AttributeCount ints indexed by PlayerAttribute. Every write
	/// sets IsDirty, which Player reads to decide when to rebuild cached totals.
	/// </summary>
	public class PlayerAttributes
	{
		/// <summary>
		/// Starts true so that the first GetAttributeValue call computes totals.
		/// </summary>
		public bool IsDirty = true;
		
		private int[] attrs = new int[ Player.AttributeCount ];
		
		public int this[PlayerAttribute attr]
		{
			get { return attrs[(int)attr]; }
			set
			{
				attrs[(int)attr] = value;
				IsDirty = true;
			}
		}
		
		/// <summary>
		/// A bounds-checked variant: out-of-range reads return 0 and out-of-range writes are
		/// ignored without setting IsDirty.
		/// </summary>
		public int this[int i]
		{
			get { if( i < 0 || i >= attrs.Length ) return 0; return attrs[i]; }
			set { if( i < 0 || i >= attrs.Length ) return; attrs[i] = value; IsDirty = true; }
		}

		/// <summary>
		/// Keys are lowercase enum names, and FromElementary reads the same keys, treating missing
		/// ones as 0.
		/// </summary>
		public ElementaryType ToElementary()
		{
			var ed = new ElementaryDictionary();
			foreach( PlayerAttribute attr in Enum.GetValues( typeof( PlayerAttribute ) ) )
			{
				ed[ attr.ToString().ToLowerInvariant() ] = attrs[ (int)attr ];
			}
			return ed;
		}

		public void FromElementary( ElementaryType data )
		{
			foreach( PlayerAttribute attr in Enum.GetValues( typeof( PlayerAttribute ) ) )
				attrs[ (int)attr ] = data.Int( attr.ToString().ToLowerInvariant(), 0 );
			IsDirty = true;
		}
		
		public void Clear()
		{
			foreach( PlayerAttribute attr in Enum.GetValues( typeof( PlayerAttribute ) ) )
				attrs[ (int)attr ] = 0;
			IsDirty = true;
		}
	}

	public class Player : IPersistentData
	{
		public const string Id = "Player";
		public const int AttributeCount = 5;
		public const int ItemSlotCount = 4;
		public const int SlotCount = 5;
		public const int SpellCount = 5;
		public const int MaxStars = 15;
		
		/// <summary>
		/// Cached totals for each attribute, rebuilt in GetAttributeValue.
		/// </summary>
		private int[] attrValues = new int[ AttributeCount ];
		private Item[] equippedItems = new Item[ ItemSlotCount ];
		private bool notifyHero = false;
		private bool equippedItemsDirty = true;
		private bool slotsDirty = true;
		/// <summary>
		/// Five army slots that reference objects in AvailableArmy; the same object may occupy at
		/// most one slot.
		/// </summary>
		private PlayerArmy[] slots;
		private float armyPower;
		
		public Player()
		{
			slots = new PlayerArmy[ SlotCount ];
			AvailableArmy = new List<PlayerArmy>();
			Spells = new PlayerSpell[ SpellCount ];
			AttributeLevels = new PlayerAttributes();
			AttributeBonuses = new PlayerAttributes();
			Items = new List<PlayerItem>();
		}
		
		public event EventHandler GoldChanged;
		public event EventHandler XPChanged;
		public event EventHandler LevelChanged;
		public event EventHandler NotifyHeroChanged;
		public event EventHandler EquippedArmyChanged;

		public string       DataId          { get { return Id; } }
		public bool         HasSlot         { get { return true; } }
		
		public DateTime      DateSaved      { get; private set; }
		public int          Gold            { get; private set; }
		public int          XP              { get; private set; }
		public int          Level           { get; private set; }
		public List<PlayerArmy> AvailableArmy { get; private set; }
		public PlayerSpell[] Spells         { get; private set; }
		public List<PlayerItem> Items       { get; private set; }
		public PlayerAttributes AttributeLevels { get; private set; }
		public PlayerAttributes AttributeBonuses { get; private set; }
		
		public bool         GhostMode       { get; set; }
		
		public bool NotifyHero
		{
			get { return notifyHero; }
			set
			{
				if( notifyHero == value )
					return;
				
				notifyHero = value;
				
				if( NotifyHeroChanged != null )
					NotifyHeroChanged( this, EventArgs.Empty );
			}
		}
		
		/// <summary>
		/// For each filled slot, the count that can be fielded is leadership divided by the
		/// creature's leadership (integer division), capped at the army's count. For example,
		/// leadership 100, creature leadership 12 and count 10 give min(8, 10) = 8 units,
		/// contributing 8 × coolness × 12.
		/// </summary>
		public float ArmyPower { get {
			if( slotsDirty || AttributeLevels.IsDirty || AttributeBonuses.IsDirty || equippedItemsDirty )
			{
				armyPower = 0.0f;
				for( int i = 0; i < SlotCount; ++i )
				{
					PlayerArmy playerArmy = slots[i];
					if( playerArmy != null )
					{
						int max = Mathf.Min( GetAttributeValue( PlayerAttribute.Leadership ) / playerArmy.Creature.leadership, playerArmy.Count );
						armyPower += max * playerArmy.Creature.coolness * playerArmy.Creature.leadership;
					}
				}
				slotsDirty = false;
			}
			return armyPower;
		} }

		public Item GetEquippedItem( PlayerItemSlot slot )
		{
			return equippedItems[ (int)slot ];
		}
		
		/// <summary>
		/// Any non-null item reports "equipped_1". "equipped_2" and "equipped_3" report the
		/// fraction of the four slots filled and filled with top-class items; 3 items with 1
		/// top-class give 0.75 and 0.25.
		/// </summary>
		public void SetEquippedItem( PlayerItemSlot slot, Item item )
		{
			equippedItems[ (int)slot ] = item;
			equippedItemsDirty = true;

			if( item != null )
				AchievementManager.ReportAchievement( "equipped_1" );
			
			int topClass = 0;
			int itemCnt = 0;
			for( var i = 0; i < equippedItems.Length; ++i )
			{
				if( equippedItems[i] == null )
					continue;
				++itemCnt;
				if( equippedItems[i].isTopClass )
					++topClass;
			}
			
			if( itemCnt > 0 )
				AchievementManager.ReportAchievement( "equipped_2", itemCnt >= ItemSlotCount ? 1f : (float)itemCnt / ItemSlotCount );
			
			if( topClass > 0 )
				AchievementManager.ReportAchievement( "equipped_3", topClass >= ItemSlotCount ? 1f : (float)topClass / ItemSlotCount );
		}
		
		public PlayerArmy GetEquippedArmy( int slot )
		{
			if( slot < 0 || slot >= SlotCount )
				return null;
			return slots[ slot ];
		}
		
		/// <summary>
		/// Out-of-range slots are ignored. Passing null clears the slot, and EquippedArmyChanged
		/// fires only if some slot actually changed.
		/// </summary>
		public void SetEquippedArmy( int slot, PlayerArmy army )
		{
			if( slot < 0 || slot >= SlotCount )
				return;
			
			bool changed = false;
			
			// An army already placed in another slot is moved rather than duplicated.
			if( army != null )
			{
				for( int i = 0; i < slots.Length; ++i )
				{
					if( i != slot && slots[i] == army )
					{
						slots[ i ] = null;
						changed = true;
					}
				}
			}
			
			if( slots[ slot ] != army )
			{
				slots[ slot ] = army;
				changed = true;
			}
			
			if( changed ) {
				slotsDirty = true;
				if ( EquippedArmyChanged != null )
					EquippedArmyChanged( this, EventArgs.Empty );
			}
		}
		
		public bool IsArmyEquipped( PlayerArmy army )
		{
			if( army == null )
				return false;
			for( int i = 0; i < slots.Length; ++i )
			{
				if( slots[i] == army )
					return true;
			}
			return false;
		}

		/// <summary>
		/// When any dirty flag is set, all totals are rebuilt and the flags cleared, so the first
		/// call after a change pays for every attribute.
		/// </summary>
		public int GetAttributeValue( PlayerAttribute attr )
		{
			if( AttributeLevels.IsDirty || AttributeBonuses.IsDirty || equippedItemsDirty )
			{
				AttributeLevels.IsDirty = false;
				AttributeBonuses.IsDirty = false;
				equippedItemsDirty = false;
				
				for( int i = 0; i < AttributeCount; ++i )
				{
					int value = AttributeBonuses[ i ];
					// Table bonuses are summed from index 0 up to the level inclusive: attribute
					// level 2 adds Bonuses[0] + Bonuses[1] + Bonuses[2] to the stored bonus.
					for( int j = AttributeLevels[ i ]; j >= 0; --j )
						value += Tables.Attributes[i].Bonuses[ j ];
					attrValues[ i ] = value;
				}
				
				for( int i = 0; i < ItemSlotCount; ++i )
				{
					var item = GetEquippedItem( (PlayerItemSlot)i );
					if( item == null || item.attributeBonuses == null )
						continue;
					foreach( var bonus in item.attributeBonuses )
						attrValues[ (int)bonus.attribute ] += bonus.value;
				}
			}
			
			int attrValue = attrValues[ (int)attr ];
			// Leadership also gets the level table's value, with Level clamped to 1..11; this part
			// is not cached.
			if( attr == PlayerAttribute.Leadership )
			{
				var lvl = Mathf.Clamp( Level, 1, 11 );
				attrValue += GameData.Tables.Levels[ lvl ].Leadership;
			}
			return attrValue;
		}
		
		/// <summary>
		/// Sums only item bonuses for one attribute, computed fresh on each call.
		/// </summary>
		public int GetAttributeItemBonus( PlayerAttribute playerAttribute )
		{
			int value = 0;
			
			for( int i = 0; i < ItemSlotCount; ++i )
			{
				var item = GetEquippedItem( (PlayerItemSlot)i );
				if( item == null || item.attributeBonuses == null )
					continue;
				foreach( var bonus in item.attributeBonuses )
				{
					if( bonus.attribute == playerAttribute )
						value += bonus.value;
				}
			}
			
			return value;
		}
		
		public void AddXP( int amount )
		{
			if( amount <= 0 )
				return;
			XP += amount;
			if( XPChanged != null )
				XPChanged( this, EventArgs.Empty );
		}
		
		public void AddGold( int amount )
		{
			if( amount <= 0 )
				return;
			Gold += amount;
			if( GoldChanged != null )
				GoldChanged( this, EventArgs.Empty );
		}
		
		/// <summary>
		/// Non-positive amounts succeed without changing gold; insufficient gold returns false and
		/// leaves gold as is.
		/// </summary>
		public bool SpendGold( int amount )
		{
			if( amount <= 0 )
				return true;
			if( Gold < amount )
				return false;
			Gold -= amount;
			if( GoldChanged != null )
				GoldChanged( this, EventArgs.Empty );
			return true;
		}
		
		/// <summary>
		/// Returns how many levels the current XP allows: it finds the first level i, from the
		/// current one up to 11, whose XP threshold is above XP, and returns i − Level (0 if none).
		/// If XP meets every threshold, the target is 11.
		/// </summary>
		public int ShouldLevelUp()
		{
			int lv = 11;
			for( int i = Level; i <= 11; ++i )
			{
				if( XP < Tables.Levels[i].XP )
				{
					lv = i;
					break;
				}
			}
			
			if( lv <= Level )
				return 0;
			
			return lv - Level;
		}
		
		/// <summary>
		/// Levels 1–10 yield a fixed pair. Above that, two distinct attributes are drawn at random
		/// from those other than Leadership whose level is below 7. The return value is the number
		/// of usable picks (0, 1 or 2), and Leadership fills any unused output.
		/// </summary>
		public int GetAttributesToLevelUp( int level, out PlayerAttribute attr1, out PlayerAttribute attr2 )
		{
			if( level == 1 )
			{
				attr1 = PlayerAttribute.Attack;
				attr2 = PlayerAttribute.Endurance;
				return 2;
			}
			else if( level == 2 )
			{
				attr1 = PlayerAttribute.Endurance;
				attr2 = PlayerAttribute.Knowledge;
				return 2;
			}
			else if( level == 3 )
			{
				attr1 = PlayerAttribute.Knowledge;
				attr2 = PlayerAttribute.Attack;
				return 2;
			}
			else if( level == 4 )
			{
				attr1 = PlayerAttribute.Endurance;
				attr2 = PlayerAttribute.Knowledge;
				return 2;
			}
			else if( level == 5 )
			{
				attr1 = PlayerAttribute.Attack;
				attr2 = PlayerAttribute.Spirit;
				return 2;
			}
			else if( level == 6 )
			{
				attr1 = PlayerAttribute.Spirit;
				attr2 = PlayerAttribute.Endurance;
				return 2;
			}
			else if( level == 7 )
			{
				attr1 = PlayerAttribute.Endurance;
				attr2 = PlayerAttribute.Knowledge;
				return 2;
			}
			else if( level == 8 )
			{
				attr1 = PlayerAttribute.Knowledge;
				attr2 = PlayerAttribute.Spirit;
				return 2;
			}
			else if( level == 9 )
			{
				attr1 = PlayerAttribute.Spirit;
				attr2 = PlayerAttribute.Attack;
				return 2;
			}
			else if( level == 10 )
			{
				attr1 = PlayerAttribute.Knowledge;
				attr2 = PlayerAttribute.Spirit;
				return 2;
			}
			
			PlayerAttribute[] playerAttributes = (PlayerAttribute[]) Enum.GetValues( typeof( PlayerAttribute ) );
			
			var leftCount = playerAttributes.Length;
			// Excluded entries are swap-removed with the last live element, so the first leftCount
			// entries are the candidates.
			for( int i = leftCount - 1; i >= 0; --i )
			{
				if( playerAttributes[i] == PlayerAttribute.Leadership || AttributeLevels[ playerAttributes[i] ] >= 7  )
				{
					--leftCount;
					if( i != leftCount )
						playerAttributes[i] = playerAttributes[ leftCount ];
				}
			}
			
			if( leftCount == 0 )
			{
				attr1 = PlayerAttribute.Leadership;
				attr2 = PlayerAttribute.Leadership;
				return 0;
			}
			
			int attr1Idx = UnityEngine.Random.Range( 0, leftCount );
			attr1 = playerAttributes[ attr1Idx ];
			
			if( leftCount == 1 )
			{
				attr2 = PlayerAttribute.Leadership;
				return 1;
			}
			
			// The first pick is swapped out the same way so that the second draw cannot repeat it.
			// With candidates [A, B, C] and A picked, the array becomes [C, B], and attr2 is drawn
			// from those two.
			leftCount--;
			if( attr1Idx != leftCount )
				playerAttributes[ attr1Idx ] = playerAttributes[ leftCount ];
			attr2 = playerAttributes[ UnityEngine.Random.Range( 0, leftCount ) ];

			return 2;
		}
		
		/// <summary>
		/// Fails at level 11. The attribute write marks AttributeLevels dirty, so cached totals are
		/// rebuilt on the next read.
		/// </summary>
		public bool LevelUp( PlayerAttribute attr, int increase )
		{
			if( Level >= 11 )
				return false;
			
			++Level;
			AttributeLevels[ attr ] += increase;
			if( XPChanged != null )
				XPChanged( this, EventArgs.Empty );
			if( LevelChanged != null )
				LevelChanged( this, EventArgs.Empty );
 			return true;
		}
		
		/// <summary>
		/// Resets every field to a fresh-game state. NotifyHero goes through its setter, so
		/// NotifyHeroChanged fires only if it was true.
		/// </summary>
		public void NewGame()
		{
			Gold = 0;
			XP = 0;
			Level = 1;
			for( int i = 0; i < SlotCount; ++i )
				slots[i] = null;
			slotsDirty = true;
			for( int i = 0; i < SpellCount; ++i )
				Spells[i] = null;
			AttributeLevels.Clear();
			AttributeBonuses.Clear();
			AvailableArmy.Clear();
			GhostMode = false;
			Items.Clear();
			for( int i = 0; i < equippedItems.Length; ++i )
				equippedItems[i] = null;
			equippedItemsDirty = true;
			DateSaved = DateTime.MinValue;
			NotifyHero = false;
		}
		
		/// <summary>
		/// Stamps DateSaved with the current time as a side effect. The saved time is written in
		/// UTC with minute precision.
		/// </summary>
		public ElementaryType ToElementary()
		{
			DateSaved = DateTime.Now;
			
			var availableArmy = new ElementaryList( AvailableArmy.Count );
			// Each of the five entries is −1 for an empty slot, or else an index into the written
			// availableArmy list. That list skips null entries, so the index can differ from the
			// AvailableArmy index: for [null, X, Y] with Y in slot 0, selectedArmy[0] is 1.
			var selectedArmy = new ElementaryList( SlotCount );
			for( int i = 0; i < SlotCount; ++i )
				selectedArmy.Add( -1 );
			foreach( var pa in AvailableArmy )
			{
				if( pa == null || pa.Creature == null )
					continue;
				availableArmy.Add( new ElementaryDictionary()
				                  {
					{ "creature", pa.Creature.className },
					{ "count", pa.Count },
				} );
				int slotIdx = Array.IndexOf( slots, pa );
				if( slotIdx >= 0 )
					selectedArmy[ slotIdx ] = availableArmy.Count - 1;
			}
			
			var ed = new ElementaryDictionary()
			        {
				{ "notifyHero",   NotifyHero },
				{ "gold",         Gold },
				{ "xp",           XP },
				{ "level",        Level },
				{ "availableArmy", availableArmy },
			    { "selectedArmy", selectedArmy },
				{ "spells",       new ElementaryList( SpellCount )
				  .AddArray( Spells, x => x != null && x.Spell != null ? ElementaryString.String( x.Spell.className ) : null ) },
				{ "attributeLevels", AttributeLevels.ToElementary() },
				{ "attributeBonuses", AttributeBonuses.ToElementary() },
				{ "dateSaved", DateSaved.ToUniversalTime().ToString("yyyy-MM-dd HH:mm") },
			};
			// ghostMode and isNew are written only when true; the loader defaults them to false.
			if( GhostMode )
				ed[ "ghostMode" ] = true;
			
			var items = new ElementaryList( Items.Count );
			foreach( var item in Items )
			{
				if( item == null || item.Item == null )
					continue;
				
				var ed2 = new ElementaryDictionary()
					{
					{ "name", item.Item.className },
				};
				if( item.IsNew )
					ed2[ "isNew" ] = true;
				items.Add( ed2 );
			}
			ed[ "items" ] = items;
			
			var eqItems = new ElementaryDictionary();
			for( int i = 0; i < ItemSlotCount; ++i )
			{
				if( equippedItems[i] == null )
					continue;
				eqItems[ ((PlayerItemSlot)i).ToString().ToLowerInvariant() ] = equippedItems[i].className;
			}
			ed[ "equippedItems" ] = eqItems;
			
			return ed;
		}

		/// <summary>
		/// Replaces all state from the saved dictionary. Setters such as NotifyHero raise their
		/// events. dateSaved is parsed as UTC and converted to local time, and a missing or
		/// unparsable value becomes DateTime.MinValue.
		/// </summary>
		public void FromElementary( ElementaryType data )
		{
			NotifyHero = data.Bool( "notifyHero", false );
			Gold = data.Int( "gold", 0 );
			XP = data.Int( "xp", 0 );
			Level = data.Int( "level", 0 );
			GhostMode = data.Bool( "ghostMode", false );
			var dateSavedStr = data.String( "dateSaved" );
			DateTime dt;
			if( !string.IsNullOrEmpty( dateSavedStr ) &&
				DateTime.TryParseExact( dateSavedStr, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dt ) )
				DateSaved = dt.ToLocalTime();
			else
				DateSaved = DateTime.MinValue;
			
			AvailableArmy.Clear();
			for( int i = 0; i < SlotCount; ++i )
				slots[ i ] = null;
			slotsDirty = true;
			
			var availableArmy = data.List( "availableArmy" );
			var selectedArmy  = data.List( "selectedArmy" );
			
			if( availableArmy != null || selectedArmy != null )
			{
				for( int i = 0; i < availableArmy.Count(); ++i )
				{
					var ed = availableArmy[ i ];
					
					if( ed == null )
						continue;
					
					var className = ed.String( "creature" );
					var creature = CreatureMetadata.Find( className );
					
					if( creature == null )
						continue;
					
					var pa = new PlayerArmy() { Creature = creature, Count = ed.Int( "count", 0 ) };
					AvailableArmy.Add( pa );
					
					// Armies with a count of zero or less stay in AvailableArmy but are never put
					// in a slot.
					if( pa.Count <= 0 )
						continue;
					
					// Slot j receives this army when selectedArmy[j] equals its position i in the
					// saved list; only the first five entries are examined.
					for( var j = Mathf.Min( SlotCount, selectedArmy.Count() ) - 1; j >= 0; --j )
					{
						if( selectedArmy.Int( j ) == i )
						{
							slots[ j ] = pa;
							break;
						}
					}
				}
			} else {
				// Otherwise a "slots" list is read, and each non-null entry becomes both a new
				// AvailableArmy entry and the contents of that slot.
				var plSlots = data.List( "slots" );
				if( plSlots != null )
				{
					for( int i = 0; i < SlotCount; ++i )
					{
						var slot = i < plSlots.Count ? plSlots[ i ] : null;
						if( slot == null )
						{
							slots[ i ] = null;
							continue;
						}
						AvailableArmy.Add( new PlayerArmy()
						                  {
							Creature = CreatureMetadata.Find( slot.String( "creature" ) ),
							Count = slot.Int( "count", 0 )
						} );
						slots[ i ] = AvailableArmy[ AvailableArmy.Count - 1 ];
					}
				}
			}
			
			for( int i = 0; i < SpellCount; ++i )
				Spells[ i ] = null;
			var plSpells = data.List( "spells" );
			if( plSpells != null )
			{
				for( int i = 0; i < SpellCount; ++i )
				{
					// Missing positions stay null. A name that Spell.Find cannot resolve still
					// yields a PlayerSpell whose Spell is null.
					var spell = i < plSpells.Count ? plSpells[ i ] : null;
					if( spell == null )
						continue;
					
					Spells[ i ] = new PlayerSpell()
					{
						Spell = Spell.Find( spell.String() )
					};
				}
			}
			
			AttributeLevels.FromElementary( data.Dictionary( "attributeLevels" ) );
			AttributeBonuses.FromElementary( data.Dictionary( "attributeBonuses" ) );
			
			Items.Clear();
			var plItems = data.List( "items" );
			if( plItems != null )
			{
				foreach( var listItem in plItems )
				{
					if( listItem == null )
						continue;
					var itemName = listItem.String( "name" );
					if( string.IsNullOrEmpty( itemName ) )
						continue;
					
					var item = Item.Find( itemName );
					if( item == null )
						continue;
					Items.Add( new PlayerItem()
					{
						Item = item,
						IsNew = listItem.Bool( "isNew", false )
					} );
				}
			}
			
			var plEqItems = data.Dictionary( "equippedItems" );
			for( int i = 0; i < ItemSlotCount; ++i )
			{
				var eqItemSlotKey = ((PlayerItemSlot)i).ToString().ToLowerInvariant();
				var itemName = plEqItems.String( eqItemSlotKey );
				if( string.IsNullOrEmpty( itemName ) )
				{
					equippedItems[ i ] = null;
					continue;
				}
				Item eqItem = null;
				foreach( var it in Items ) {
					if( it.Item.className == itemName ) {
						eqItem = it.Item;
						break;
					}
				}
				
				// An equipped item is restored only if an owned item has that class name and that
				// item's slot matches the key's slot; otherwise the slot is left empty.
				if( eqItem == null || (int)eqItem.slot != i )
				{
					equippedItems[ i ] = null;
					continue;
				}
				equippedItems[ i ] = eqItem;
			}
			equippedItemsDirty = true;
			
			if( data == null )
				NewGame();
		}

		/// <summary>
		/// A creature already owned has its count increased and returns true; EquippedArmyChanged
		/// fires only if that army is in a slot. A new creature is always added to AvailableArmy.
		/// It is auto-equipped into the first empty slot when its count and maxCreatures are
		/// positive and the star limit allows; only then does the call return true.
		/// </summary>
		public bool AddCreatures( CreatureMetadata creature, int count )
		{
			foreach( var pArmy in AvailableArmy )
			{
				if( pArmy == null || pArmy.Creature == null )
					continue;
				
				if( pArmy.Creature.className == creature.className )
				{
					pArmy.Count += count;
					if( Array.IndexOf( slots, pArmy ) >= 0 )
					{
						slotsDirty = true;
						if( EquippedArmyChanged != null )
							EquippedArmyChanged( this, EventArgs.Empty );
					}
					return true;
				}
			}
			
			var newArmy = new PlayerArmy()
			{
				Creature = creature,
				Count = count,
			};
			AvailableArmy.Add( newArmy );
			
			if( Mathf.Min( newArmy.Count, creature.maxCreatures ) <= 0 )
				return false;
			
			// Stars are the sum of creature levels in filled slots. Equipped levels 5 + 4 + 3 = 12
			// accept a level-3 creature (15) but reject a level-4 one (16).
			int stars = 0;
			for( int i = 0; i < SlotCount; ++i )
			{
				var pArmy = GetEquippedArmy( i );

				if( pArmy != null && pArmy.Creature != null ) {
					stars += pArmy.Creature.level;
				}
			}

			if ( stars + creature.level > MaxStars ) {
				return false;
			}
				
			for( int i = 0; i < SlotCount; ++i )
			{
				if( slots[i] == null )
				{
					SetEquippedArmy( i, newArmy );
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Maps positions 0..4 to slot indices 3, 1, 0, 2, 4, so slot 0 sits in the centre. Slots
		/// then alternate left and right moving outward: i = 3 gives di 1, r 1, then 2 because it
		/// lies right of the centre.
		/// </summary>
		public static int GetSlotIndexAtPosition( int i )
		{
			var mid = 2;
			if( i == mid )
				return 0; /* Center */
			int di = Mathf.Abs( i - mid );
			int r = di * 2 - 1;
			if( i > mid )
				++r;
			
			return r;
		}
	}
	
	/// <summary>
	/// Slots compare armies by reference, so two PlayerArmy objects with the same creature are
	/// treated as different armies.
	/// </summary>
	public class PlayerArmy
	{
		public CreatureMetadata Creature;
		public int Count;
	}
	
	public class PlayerSpell
	{
		public Spell Spell;
	}
	
	public class PlayerItem
	{
		public Item Item;
		public bool IsNew;
	}
}
