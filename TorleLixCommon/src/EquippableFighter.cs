/*
 * Computes a fighter's attributes, life and armour from the items held in its Equipment map.
 * Subclasses supply the level, damage, name, weapon gem factor and portal factors. Every attribute
 * getter goes through getSkills, which sums item stats, epic values and matching gems, applies the
 * class bonus, adds the base value from Skills, then adds potion and pet boosts and records the
 * result back into Skills. equipItem and the property setters raise PropertyChanged unless the
 * instance is a simulation. Clone and Copy make simulation instances, and convertToClass hands off
 * to FixValuePlayer.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorleLix.Common;

public abstract class EquippableFighter : BaseClass,IEquippableFighter
	{
		protected EquippableFighter(string className) : base(className)
        {
				// Starts with a zeroed Skills so getSkills has somewhere to record boosts before
				// real skills are assigned.
				Skills = new Skills(new(), new(), 0, 0, 0, 0, 0);
			}

		/// <summary>
		/// When true, NotifyPropertyChanged raises nothing; Clone and Copy set it from their
		/// argument.
		/// </summary>
		public bool IsSimulation { get; set; }

		/// <summary>
		/// A base fighter supplies no opponents; subclasses may override this to return some.
		/// </summary>
		public virtual IFighter[] SimulatorEnemies
        {
            get
            {
				return Array.Empty<IFighter>();
            }
        }

        public abstract ClassType GetClass();
		
		public abstract int getLevel();
		

		/// <summary>
		/// Uses the main type returned by MainClassType; any result other than Warrior, Mage or
		/// Scout gives 0.
		/// </summary>
		public long MainStat => GetClass().MainClassType() switch
		{
			ClassType.Warrior => getStrength(),
			ClassType.Mage => getIntelligence(),
			ClassType.Scout => getDexterity(),
			_ => 0,
		};

		public abstract int getWeaponGemFactor();

		public abstract long getMaxDamage();

		public abstract long getMinDamage();

		public event PropertyChangedEventHandler? PropertyChanged;

        public Equipment Equipment = new Equipment();

        /// <summary>
        /// Direct cast: the weapon slot must hold a Weapon or null.
        /// </summary>
        public Weapon Weapon => (Weapon)Equipment[ItemEquipPos.Weapon];

        public Item OffHand => Equipment[ItemEquipPos.Shield];


		/// <summary>
		/// MemberwiseClone copies references, so the clone shares this fighter's Equipment map and
		/// Skills, and equipping on either changes both. Only the event subscribers are dropped.
		/// </summary>
		public IEquippableFighter Clone(bool isSimulation = false)
		{
			var clone = (EquippableFighter)MemberwiseClone();

			clone.PropertyChanged = null;
			clone.IsSimulation = isSimulation;

			return clone;
		}
        /// <summary>
        /// The copy gets its own Equipment from Equipment.Clone, so equipping on it leaves this
        /// fighter untouched. Skills stays shared, and unlike Clone the PropertyChanged subscribers
        /// are kept.
        /// </summary>
        public IEquippableFighter Copy(bool isSimulation = false)
        {
			var copy = (EquippableFighter)MemberwiseClone();

			copy.Equipment = Equipment.Clone();
			copy.IsSimulation = isSimulation;



			return copy;
        }

		private DruidMaskType? druidMaskType;
		public DruidMaskType? DruidMaskType
		{
			get
			{
				return druidMaskType;
			}
			set
			{
				// Skips the notification when the value is unchanged; the bard setter below works
				// the same way.
				if (Equals(druidMaskType, value)) return;

				druidMaskType = value;

				NotifyPropertyChanged(nameof(DruidMaskType));
			}
		}
		private BardInstrumentType? bardInstrumentType;
		public BardInstrumentType? BardInstrumentType
		{
			get
			{
				return bardInstrumentType;
			}
			set
			{
				if (Equals(bardInstrumentType, value)) return;

				bardInstrumentType = value;

				NotifyPropertyChanged(nameof(BardInstrumentType));
			}
		}

        public abstract double getAverageWeaponDamage();
        public abstract int getPortalDamageModifier();
        public abstract int getPortalLifeModifier();
        /// <summary>
        /// Rejects items that cannot be equipped and lets class-neutral items through. Otherwise
        /// the item's class must match this fighter's class. Hybrid classes take weapons of one
        /// class and other items of another; for example, a WarMage takes Warrior weapons and Mage
        /// armour. Berserker and DemonHunter never take shields, and an unlisted class throws
        /// SwitchExpressionException.
        /// </summary>
        public virtual bool canEquipItem(Item item)
        {
            if (!item.CanEqip)
                return false;
            if (item.Class == ClassType.All)
                return true;
            return GetClass() switch
            {
                ClassType.All => true,
                ClassType.Warrior or ClassType.Paladin => item.Class == ClassType.Warrior,
                ClassType.Mage or ClassType.Necromancer => item.Class == ClassType.Mage,
                ClassType.Scout => item.Class == ClassType.Scout,
                ClassType.Berserker => item.Class == ClassType.Warrior && item is not Shield,
                ClassType.Assassin => item.Class == (item is Weapon ? ClassType.Warrior : ClassType.Scout),
                ClassType.WarMage => item.Class == (item is Weapon ? ClassType.Warrior : ClassType.Mage),
                ClassType.PlagueDoctor => item.Class == (item is Weapon ? ClassType.Warrior : ClassType.Mage),
                ClassType.DemonHunter => item.Class == (item is Weapon ? ClassType.Scout : ClassType.Warrior) && item is not Shield,
                ClassType.Druid or ClassType.Bard => item.Class == (item is Weapon ? ClassType.Mage : ClassType.Scout),
                _ => throw new SwitchExpressionException(GetClass()),
            };
        }

        public virtual int getArmor()
        {
            int ret = 0;

            foreach (var itm in getItems())
            {
                // Shield armour is left out of the total.
                if (itm.Position != ItemType.Shield)
                    ret += itm.Armor;
            }
            return ret;
        }

        public virtual double getClassBonusFactor()
        {
            // WarMage and Berserker get 11% on item-derived attribute totals. getSkills applies
            // this factor before base values are added.
            return GetClass() is ClassType.WarMage or ClassType.Berserker
                ? 1 + 0.11
                : 1;
        }

        public virtual long getStrength(double? pPotionFactor = null, double? pPetFactor = null)
        {
            // A null factor counts as no boost; the other attribute getters do the same.
            return getSkills(Skilltype.Strength, GemType.Strength, pPotionFactor ?? 0,pPetFactor ?? 0);
        }

        public virtual long getDexterity(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return getSkills(Skilltype.Dexterity, GemType.Dexterity, pPotionFactor ?? 0, pPetFactor ?? 0);
        }

        public virtual long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return getSkills(Skilltype.Intelligence, GemType.Intelligence, pPotionFactor ?? 0, pPetFactor ?? 0);
        }

        public virtual long getStamina(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return getSkills(Skilltype.Endurance, GemType.Constitution, pPotionFactor ?? 0, pPetFactor ?? 0);
        }

        public virtual long getLuck(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return getSkills(Skilltype.Luck, GemType.Luck, pPotionFactor ?? 0, pPetFactor ?? 0);
        }

        public virtual DSkillJar getAllSkills(DSkillJar pPotionFactor = default, DSkillJar pPetFactor = default)
		{
            return new DSkillJar(getStrength(pPotionFactor.Strength, pPetFactor.Strength), getDexterity(pPotionFactor.Dexterity, pPetFactor.Dexterity), getIntelligence(pPotionFactor.Intelligence, pPetFactor.Intelligence), getStamina(pPotionFactor.Endurance, pPetFactor.Endurance), getLuck(pPotionFactor.Luck, pPetFactor.Luck));
		}
        /// <summary>
        /// Sums one attribute over all equipped items. Example for Strength: items with 100 and 50
        /// strength, plus a 10-point strength gem on the weapon with gem factor 2, give 170. A
        /// WarMage raises that to 188.7, and a base value of 30 makes it 218.7. A potion factor of
        /// 0.25 adds Round(54.675)=55 and a pet factor of 0.1 adds Floor(27.37)=27, so the result
        /// is 218+55+27=300.
        /// </summary>
        private long getSkills(Skilltype sk, GemType gt, double PotionFactor = 0, double PetFactor = 0)
        {
            double gesamt = 0;
            foreach (var itm in getItems())
            {
                switch (sk)
                {
                    case Skilltype.Strength:
                        gesamt += itm.Strength; break;
                    case Skilltype.Dexterity:
                        gesamt += itm.Dexterity; break;
                    case Skilltype.Intelligence:
                        gesamt += itm.Intelligence; break;
                    case Skilltype.Endurance:
                        gesamt += itm.Stamina; break;
                    case Skilltype.Luck:
                        gesamt += itm.Luck; break;
                }

				// An item's epic value counts toward every attribute, not only the one asked for.
				gesamt += itm.EpicValue;
                if (itm.Gem != null)
                {
                    // Gems of type All count toward every attribute, and weapon gems are scaled by
                    // getWeaponGemFactor.
                    if (itm.Gem.GemType == gt || itm.Gem.GemType == GemType.All)
                        gesamt += itm.Position == ItemType.Weapon ? itm.Gem.Value * getWeaponGemFactor() : itm.Gem.Value;
                }
            }
            gesamt *= getClassBonusFactor();
            // Base values are added after the class bonus, so the bonus never scales them.
            gesamt += (Skills?.getSkillList(false)[sk]?.BaseValue) ?? 0;

            // The potion bonus rounds half away from zero. The pet bonus is floored and is taken
            // on the total that already includes the potion bonus.
            var potBonus = (long)Math.Round(gesamt * PotionFactor, MidpointRounding.AwayFromZero);
            var petBonus = (long)Math.Floor((gesamt + potBonus) * PetFactor);

            // Every attribute read stores the boosted value and the pet bonus into Skills, so
            // calling any getter changes Skills.
            Skills.changeCalcedBoni(sk, potBonus + (long)gesamt, petBonus);

            return (long)gesamt + potBonus + petBonus;
        }

        public virtual long getLife(double? pPotionFactor = null, double? pPetFactor = null)
        {
            // Boosted stamina is multiplied by the class life multiplier, by level plus one, and
            // by the portal percentage. Example: 1000 stamina, multiplier 5, level 99 and portal
            // 10 give 1000*5*100*1.1 = 550000, truncated to long.
            return (long)(getStamina(pPotionFactor ?? 0, pPetFactor ?? 0) * GetClass().LifeMultiplier() * (getLevel() + 1) * (1 + (getPortalLifeModifier() / 100.0)));
        }

        public virtual long getLife()
        {
            return getLife(0, 0);
        }

        public IEnumerable<Item> getItems()
        {
            // Empty slots hold null and are skipped, so every item loop sees only equipped items.
            return Equipment.Values.Where(a => a != null);
        }
        Enchantment IFighter.GetEnchantments()
        {
            var items = getItems();
            // Aggregate throws on an empty sequence, hence the check; the enchantment flags of all
            // items are ORed together.
            if (items.Any())
                return items.Select(v => v.Enchantment).Aggregate((a, b) => a | b);
            else return Enchantment.None;
        }

		public void equipItem(IItem pItem, ItemType overridePosition = ItemType.None)
        {
            var item = (Item)pItem;
            // The cast throws for an IItem that is not an Item. A null item, or one this class
            // cannot use, is ignored without notice.
            if (item == null || !canEquipItem(item)) return;

            // The slot comes from overridePosition when it is given and maps to a slot, otherwise
            // from the item's own position, otherwise Head.
            ItemEquipPos pos = (overridePosition != ItemType.None ? overridePosition.EquipPosition() : null) ?? (item?.Position.EquipPosition()) ?? ItemEquipPos.Head;
            // Equipping an item equal to the one already there changes nothing and raises no
            // event.
            if (Equals(Equipment[pos], item)) return;

            Equipment[pos] = item!;

			// The property name raised is the slot name.
			NotifyPropertyChanged($"{pos}");
		}

		public Item getItem(ItemType position)
        {
            var lPos = position.EquipPosition();
            // An ItemType without an equip slot yields null.
            if (lPos == null) return null;
            return getItem((ItemEquipPos)lPos);
        }
		public Item getItem(ItemEquipPos position)
        { 
            return Equipment[position];
        }

        public IItem getIItem(ItemType position)
        {
            return getItem(position);
        }

        /// <summary>
        /// Clears the slot without raising PropertyChanged; a type with no slot does nothing.
        /// </summary>
        public void DeleteItem(ItemType position)
        {
            var lPos = position.EquipPosition();
            if (lPos == null) return;
            Equipment[(ItemEquipPos)lPos] = null;
        }

        public IFighter convertToClass(ClassType ct, DSkillJar potionBoni, DSkillJar petBoni, bool pOverride = false, double damageFactor = 1)
        {
            FixValuePlayer converted = FixValuePlayer.toClass(this, ct, potionBoni, petBoni, pOverride, damageFactor);
            // Shifts the converted fighter's level by the global relative level and clamps it at
            // 1, so level 5 with -10 becomes 1.
            converted.Level += GlobalSettings.Settings.SimulationRelativeLevel;
            if (converted.Level < 1) converted.Level = 1;

            return converted;
        }
        /// <summary>
        /// Same as the overload above, but with no potion or pet boosts.
        /// </summary>
        public IFighter convertToClass(ClassType ct, bool pOverride = false, double damageFactor = 1)
        {
            FixValuePlayer converted = FixValuePlayer.toClass(this, ct, DSkillJar.Empty, DSkillJar.Empty, pOverride, damageFactor);
            converted.Level += GlobalSettings.Settings.SimulationRelativeLevel;
            if (converted.Level < 1) converted.Level = 1;

            return converted;
        }

		public double DamageFactor
        {
			get
            {
				// Classes not listed get a factor of 1.
				return GetClass() switch
                {
					ClassType.Assassin => 0.625,
					ClassType.Necromancer => 0.5556,
					ClassType.Druid => (double)1 / (double)3,
					_ => 1
				};
            }
        }
		private Skills? _skills;
        public Skills? Skills
        {
            get
            {
                return _skills;
            }
            set
            {
                // When no Skills is held yet, the value is always stored and announced, even a
                // null one.
                if(_skills == null || !_skills.Equals(value))
                {
                    _skills = value;
                    NotifyPropertyChanged(nameof(Skills));
                }
            }
        }

        /// <summary>
        /// True only when every listed stat is non-zero. Each check recomputes stats, so reading
        /// this also updates Skills through getSkills.
        /// </summary>
        public bool CanSimulateFight => getStrength() != 0 && getArmor() != 0 && getDexterity() != 0 && getIntelligence() != 0 && getLevel() != 0 && getLife() != 0 && getLuck() != 0 && getMaxDamage() != 0 && getMinDamage() != 0;
        public virtual void NotifyPropertyChanged(string propertyName)
        {
            if (!IsSimulation)
            {
                // Copying the handler to a local means an unsubscribe between the check and the
                // call cannot null it. Dispatch goes through BaseProgram.InvokeEvent.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    var args = new PropertyChangedEventArgs(propertyName);
                    BaseProgram.InvokeEvent(handler, this, args);
                }
            }
        }
        public bool getCanSimulateFight()
        {
            return this.CanSimulateFight;
        }

        /// <summary>
        /// Fighters are equal when their computed level, portal damage modifier, life, maximum
        /// damage, attributes, armour, average weapon damage, enchantments and name match, the
        /// same values that Get64HashCode hashes. Identity and items are not compared.
        /// </summary>
        public override bool Equals(object? obj)
        {
			return obj is not EquippableFighter ?
				false :
				ReferenceEquals(this, obj) ?
					true :
					((EquippableFighter)obj).getLevel() == getLevel()
						&& ((EquippableFighter)obj).getPortalDamageModifier() == getPortalDamageModifier()
						&& ((EquippableFighter)obj).getLife() == getLife()
						&& ((EquippableFighter)obj).getMaxDamage() == getMaxDamage()
						&& ((EquippableFighter)obj).getStrength() == getStrength()
						&& ((EquippableFighter)obj).getIntelligence() == getIntelligence()
						&& ((EquippableFighter)obj).getDexterity() == getDexterity()
						&& ((EquippableFighter)obj).getStamina() == getStamina()
						&& ((EquippableFighter)obj).getLuck() == getLuck()
						&& ((EquippableFighter)obj).getArmor() == getArmor()
						&& ((EquippableFighter)obj).getAverageWeaponDamage() == getAverageWeaponDamage()
						&& ((IFighter)obj).GetEnchantments() == ((IFighter)this).GetEnchantments()
						&& ((EquippableFighter)obj).getName() == getName();
		}

        public override int GetHashCode()
        {
            return (int)Get64HashCode();
        }

        /// <summary>
        /// Hashes a dash-joined string of the same computed stats plus the name; GetHashCode
        /// truncates the 64-bit result to int.
        /// </summary>
        public virtual long Get64HashCode()
        {
			return HashGen.GetHashCodeInt64($"{getLevel()}-{getPortalDamageModifier()}-{getLife()}-{getMaxDamage()}-{getStrength()}-{getIntelligence()}-{getDexterity()}-{getStamina()}-{getLuck()}-{getArmor()}-{getAverageWeaponDamage()}-{((IFighter)this).GetEnchantments()}-{getName()}");
        }
		public abstract string getName();
    }
