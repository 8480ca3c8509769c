
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Project variant built from the model type and the format version, adding no members.
	/// </summary>
	public class MiniProject : Project
	{
		/// <summary>
		/// To create a new xml project
		/// </summary>
		public MiniProject(ProntoType type, int xmlMajorVersion, int xmlMinorVersion)
			: base(type, xmlMajorVersion, xmlMinorVersion)
		{}
	}
}
