/*
 * Kind of change reported by Bot.OnAccountStatusChanged. Adding and deleting an account are
 * reported alike, as a change of the account list.
 */
namespace TorleLix.Common;

public enum TypeOfAccountChange
{
    DeleteAdd
}
