// Stand-in for the Prime31 plug-ins' shared namespace (Prime31): the HTTP verb of a graph request.
namespace Prime31
{
	public enum HTTPVerb { GET }
}
