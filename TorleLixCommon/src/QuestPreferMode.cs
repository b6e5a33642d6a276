/*
 * One entry of the quest preference list, shown by its localized name (the enum name when no
 * resource exists).
 */
namespace TorleLix.Common;

public class QuestPreferMode : BaseClass
{
    public PreferMode PrefMode { get; private set; }

    public QuestPreferMode(PreferMode prefMode) : base(nameof(QuestPreferMode))
    {
        this.PrefMode = prefMode;
    }

    public override string ToString() => this.PrefMode.ToLocalizedString();
}
