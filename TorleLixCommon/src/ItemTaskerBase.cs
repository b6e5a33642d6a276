/*
 * Base for the item tasker. It exposes the account's companions, bag and two shops as properties
 * that read RefAccount on every access.
 */
namespace TorleLix.Common;
#pragma warning disable IDE0060
public abstract class ItemTaskerBase : Tasker {
    protected ItemTaskerBase(Account a) : base(a) {

    }

    protected Companion CompanionWarrior => RefAccount.CompanionWarrior;
    protected Companion CompanionScout => RefAccount.CompanionScout;
    protected Companion CompanionMage => RefAccount.CompanionMage;
    protected Bag Bag => RefAccount.Bag;
    protected CharmStore CharmStore => RefAccount.CharmStore;
    protected WeaponStore WeaponStore => RefAccount.WeaponStore;
}
