/*
 * Extends the fighter view with equipment and change notification. Items go in through equipItem
 * and come out through getItem or DeleteItem, and the IFighter getters are computed from them.
 * Clone and Copy give separate instances for simulation, and convertToClass turns the fighter into
 * a fixed-value fighter of another class.
 */
using System.ComponentModel;
namespace TorleLix.Common {

	public interface IEquippableFighter : IFighter, INotifyPropertyChanged
	{
        public Weapon Weapon { get; }
        public Item OffHand { get; }

        public DruidMaskType? DruidMaskType { get; set; }
        public BardInstrumentType? BardInstrumentType { get; set; }
        IEquippableFighter Copy(bool isSimulation = false);
		IFighter convertToClass(ClassType ct, DSkillJar potionBoni, DSkillJar petBoni, bool pOverride = false, double damageFactor = 1);
		
		ClassType GetClass();
		bool getCanSimulateFight();
		IEquippableFighter Clone(bool isSimulation = false);
		bool canEquipItem(Item item);
		void equipItem(IItem pItem, ItemType overridePosition = ItemType.None);
		Item getItem(ItemType position);
		IItem getIItem(ItemType position);
        void DeleteItem(ItemType position);
		double DamageFactor { get; }
        long MainStat { get; }
        long Get64HashCode();
        Skills Skills { get; set; }
        void NotifyPropertyChanged(string propertyName);
    }
}
