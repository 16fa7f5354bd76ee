// The project's own AppType enum, absent from the first commit, written from its callers: which store listing of the app.
public enum AppType
{
	UNIVERSAL
}
