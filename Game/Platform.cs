// The project's own Platform enum, absent from the first commit, written from its callers: the device platform a build runs on.
public enum Platform
{
	Android,
	AMAZON,
	IPHONE,
	IPAD
}
