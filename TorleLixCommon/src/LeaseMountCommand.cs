/*
 * Builds the server command that leases a mount.
 */
namespace TorleLix.Common;

public sealed record LeaseMountCommand(Mount Mount) : Command("PlayerMountBuy", ((int)Mount).ToString());
