/*
 * One achievement of the account and whether it has been reached.
 */
namespace TorleLix.Common;

public sealed record Achievement(bool Achieved);
