using System;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// This class can be used to store things like build and version dates for an assembly.
	/// 
	/// 
	/// Usage: 
	///   1.  To Store a data:
	///   [assembly:BuildDate("11/29/2004")]
	///    namespace Zentevik.Pronto.Editor
	///   {
	///     <-- your stuff follows -->
	///     :
	///     :
	///     :
	///   }
	///
	///  2. To Retrieve the date later:
	///   get all assembly level attributes
	///   object[] obj = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(false);
	///
	///   
	///   Loop through, or use an indexer if you know that the attribute is the only one for
	///   sure.  And get the info, noting to recast it to your class type:
	///   BuildDate bd = ((BuildDate)obj[0]);
	///
	///
	///  You can add more data/enums etc if you like.
	/// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]

  public class BuildDate : System.Attribute
	{
    /// <summary>
    /// Kept exactly as passed. It is never parsed as a date, so any text format is accepted.
    /// </summary>
    private string strBuildDate;
		
    /// <summary>
    /// Takes the build date as text and stores it unchanged.
    /// </summary>
    public BuildDate (string BuildDate)
		{
      strBuildDate = BuildDate;
		}

    /// <summary>
    /// Returns the stored text as given, so the attribute can be read back without parsing.
    /// </summary>
    public override string ToString ()
    {
      return (strBuildDate);
    }
	}
}
