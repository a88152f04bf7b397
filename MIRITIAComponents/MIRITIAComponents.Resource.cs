namespace MIRITIAComponents
{
	/// <summary>
	/// The library's resource names, as the library's generated designer (GalleTec.Resource) holds them.
	/// </summary>
	public class Resource : GalleTec.Resource
	{
	}
}
