/*
 * Plain mutable holder pairing an expedition target and AluSec value with two quest locations.
 */
namespace TorleLix.Common;

public sealed class AvailableExpedition
	{
		public ExpeditionThing Target { get; set; }
		public int AluSec { get; set; }
		public QuestLocation Location1 { get; set; }
		public QuestLocation Location2 { get; set; }
	}
