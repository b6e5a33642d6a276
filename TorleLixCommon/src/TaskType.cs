/*
 * Kind of a daily or event task, as the server codes it; codes the bot does not know read as
 * Unknown.
 */
namespace TorleLix.Common;

public enum TaskType
{
    Unknown = 0
}
