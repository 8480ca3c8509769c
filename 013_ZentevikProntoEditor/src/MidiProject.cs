
/*
 * Defines a Project subclass whose constructor just forwards the type and XML version numbers to
 * Project.
 */
namespace Zentevik.Pronto.Editor
{
	internal class MidiProject : Project
	{
		public MidiProject(ProntoType type, int xmlMajorVersion, int xmlMinorVersion)
			: base(type, xmlMajorVersion, xmlMinorVersion) { }
	}

}
