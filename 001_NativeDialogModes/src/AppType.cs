// Stand-in for the project's own AppType enum (absent from the first commit): which store listing of the app.
public enum AppType
{
	UNIVERSAL
}
