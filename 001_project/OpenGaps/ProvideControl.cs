// Built only while ProvideControl.cs is on the OpenGaps list (see Assembly-CSharp.csproj): the part of it that
// UserControl calls, as ProvideControl.cs writes it. The issue that joins ProvideControl.cs deletes this file.
namespace com.quaretra.project.app.control.contents
{
		public class ProvideControl
		{
				public static bool IsOpened { get; private set; }

				public static void Open ()
				{
						Close ();
						IsOpened = true;
				}

				public static void Close ()
				{
						if (IsOpened) {
								IsOpened = false;
						}
				}

				public class Data
				{
				}
		}
}
