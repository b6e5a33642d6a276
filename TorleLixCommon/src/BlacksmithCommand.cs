/*
 * Builds the blacksmith command for the item at Position: dismantling sends it as
 * "BlacksmithDismantle:<bag>/<slot>".
 */
namespace TorleLix.Common;

public sealed record BlacksmithCommand(BlacksmithCommandType Type, BagPosition Position)
    : Command(Type switch
    {
        BlacksmithCommandType.Disenchant => "BlacksmithDismantle",
    }, ICommand.ItemPos(Position));
