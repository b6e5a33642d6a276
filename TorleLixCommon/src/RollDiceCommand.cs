/*
 * Builds the server command that rolls the dice game paid as given. With no dice it starts a game;
 * otherwise it sends the five dice, each kept face as it is and RollAgain for a die to roll again.
 */
namespace TorleLix.Common;

public sealed record RollDiceCommand(RollDiceType Type, DiceType[] Dices)
    : Command("RollDice", string.Join("/", Dices.Select(d => (int)d).Prepend((int)Type)));
