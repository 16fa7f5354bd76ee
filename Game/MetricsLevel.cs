// The project's own MetricsLevel, absent from the first commit, written from its callers: how important a metrics event is.
/// <summary>
/// Lower numbers matter more. The remote setting CoreTech.MetricsLevel (default 30, Normal) is the
/// least important level still sent, so Debug events stay local by default.
/// </summary>
public enum MetricsLevel
{
	Critical = 10,
	Vital = 20,
	Normal = 30,
	Debug = 40
}
