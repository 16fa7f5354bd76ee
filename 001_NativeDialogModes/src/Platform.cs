// Stand-in for the project's own Platform enum (absent from the first commit): the device platform a build runs on.
public enum Platform
{
	Android,
	AMAZON,
	IPHONE,
	IPAD
}
