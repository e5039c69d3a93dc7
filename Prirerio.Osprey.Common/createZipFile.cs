/*
 * Defines a class with no members except a parameterless constructor.
 */
using ICSharpCode.SharpZipLib.Zip;
namespace Prirerio.Osprey.Common
{
	public class createZipFile
	{
		public createZipFile()
		{
	
		}
	}
}
