/*
 * Starts the WPF querier and uses command-line switches to choose its first screen. The choices
 * are a query built entirely from arguments, opening or editing an existing query file, creating a
 * new one, or else the navigator window. Before that, the constructor sets up a jump list and
 * clears and recreates a per-user temporary folder under local application data, which the Exit
 * handler deletes again. DirectMode turns pipe-separated argument strings into a DataElement with
 * parameters, while the edit and new modes save the editor's result through
 * DateElementToXMLConverter. A separate static Settings class lazily loads user settings from the
 * roaming application data folder, falling back to a default instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

using TORVIRIA.Data.ODBC.Querier.Internal;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Helper;
using TORVIRIA.Library;
using static TORVIRIA.Library.Data;
using static TORVIRIA.Library.Data.Connectors;

using TORVIRIA.Data.ODBC.Querier.Formulare;

namespace TORVIRIA.Data.ODBC.Querier
{
	/// <summary>
	/// Interaktionslogik für App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
		#region classes

			/// <summary>
			/// Holds one Typ, Name, Caption triple read from the Parameters argument in DirectMode
			/// before it becomes a DataParameter.
			/// </summary>
			private class ParamaterSplit
			{
				public string Typ { get; set; }
				public string Name { get; set; }
				public string Caption { get; set; }
			}

		#endregion // classes

		#region variables

			public System.Windows.Shell.JumpList Jumper;

		#endregion // variables

		#region constructor
			private static TORVIRIA.Modules.CommandLine.Arguments arguments;

			/// <summary>
			/// Created on first access and then shared, so the constructor and DirectMode read the
			/// same parsed command line.
			/// </summary>
			public static TORVIRIA.Modules.CommandLine.Arguments Arguments
			{
				get
				{
					if (arguments == null)
					{ arguments = new TORVIRIA.Modules.CommandLine.Arguments(); }

					return arguments;
				}
			}

			/// <summary>
			/// Initiates a new instance of the App class
			/// </summary>
			public App()
			{
				// Jumper must exist before JumplistModification fills it and hands it to the
				// application.
				Jumper = new System.Windows.Shell.JumpList();
				JumplistModification();
				#region temp-ordner prüfen und eventuell löschen
				// A folder left over from an earlier run is removed through the same handler used
				// at exit, so each start begins with an empty folder; Current_Exit does not read
				// the null event args.
				if (Directory.Exists(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\TORVIRIA.Data.ODBC.Querier"))
				{ Current_Exit(this, null); }
				Directory.CreateDirectory(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\TORVIRIA.Data.ODBC.Querier");
				#endregion // temp-ordner prüfen
				// Registering here means the folder created above is deleted again when the
				// application exits.
				System.Windows.Application.Current.Exit += new System.Windows.ExitEventHandler(Current_Exit);

				// The switches are checked in this order, so only the first one present is acted
				// on; only the final branch sets StartupUri.
				if (Arguments.IsSet("/DirectMode"))
				{ DirectMode(); }
				else if (Arguments.IsSet("/DirectOpen"))
				{
					if (File.Exists(Arguments["/DirectOpen"]))
					{ new GetParameterValues(Arguments["/DirectOpen"]).ShowDialog(); }
					else
					{ MessageBox.Show("Die Datei konnte nicht gefunden werden. Bitte überprüfen Sie den Pfad." + string.Format("\r\n\r\n{0}", Arguments["/DirectOpen"]), "Datei nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
				}
				else if (Arguments.IsSet("/DirectEdit"))
				{
					if (File.Exists(Arguments["/DirectEdit"]))
					{
						SQLEditor se = new SQLEditor(Arguments["/DirectEdit"]);
						if (se.ShowDialog() == true)
						{
							// The editor's element is wrapped in a new DataElement, so the saved
							// container holds just that one item.
							DataElement de = new DataElement(); de.AddItem(se.getDataElement(true));
							try
							{ DateElementToXMLConverter.SavetoXML(ref de, Arguments["/DirectEdit"]); }
							catch (Exception ex)
							{ MessageBox.Show("Es ist ein Fehler beim Speichern aufgetreten!" + string.Format("\r\n\r\nFehler: {0}", ex.Message), "Speicherfehler", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
						}
					}
					else
					{ MessageBox.Show("Die Datei konnte nicht gefunden werden. Bitte überprüfen Sie den Pfad." + string.Format("\r\n\r\n{0}", Arguments["/DirectEdit"]), "Datei nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
				}
				else if (Arguments.IsSet("/DirectNew"))
				{
					SQLEditor se = new SQLEditor();
					if (se.ShowDialog() == true)
					{
						DataElement de = new DataElement(); de.AddItem(se.getDataElement(true));
						bool isFinished = false;
						// Loops until a save succeeds or the user cancels; after an error, OK
						// reopens the save dialog and Cancel gives up without saving.
						do
						{
							try
							{
                                TORVIRIA.IO.File.FileNameResult SaveFile = TORVIRIA.IO.File.GetFileNameResult("jbqd", "DirectQuery-Datei (*.jbqd)|*.jbqd", IO.File.DialogType.SaveFile, Arguments["/DirectNew"]);
								// Cancelling the dialog leaves the constructor at once, so nothing
								// is saved.
								if (SaveFile.IsCanceled) { return; }
								DateElementToXMLConverter.SavetoXML(ref de, SaveFile.FileName);
								isFinished = true;

							}
							catch (Exception ex)
							{
								if (MessageBox.Show("Es ist ein Fehler beim Speichern aufgetreten. Bitte wählen Sie einen beschreibbaren Speicherort." + string.Format("\r\n\r\nFehler: {0}", ex.Message), "Speicherfehler", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
								{ isFinished = true; }
							}
						} while (!isFinished);
					}
				}
				else
				{ this.StartupUri = new System.Uri("/JBQuerier;component/QueryNavigator.xaml", System.UriKind.Relative); }
			}

			private void DirectMode()
			{

					DataElement de = new DataElement();
					// Enum.Parse ignores case but throws for a name that is not a Connectoren
					// member, and nothing here catches it; these keys have no leading slash,
					// unlike the mode switches.
					de.Driver = (Connectoren)System.Enum.Parse(typeof(Connectoren), Arguments["Connector"], true);
					de.Connection = Arguments["Connection"];
					de.Caption = Arguments.IsSet("Caption") ? Arguments["Caption"] : "Datenbankabfrage";
					if (Arguments.IsSet("Query"))
					{ de.Query = Arguments["Query"]; }
					// Checked after Query, so when both are given the file's text replaces the
					// inline query.
					if (Arguments.IsSet("QueryFile"))
					{ de.Query = TORVIRIA.IO.TextFile.ReadFileToString(Arguments["QueryFile"]); }
					if (Arguments.IsSet("Parameters"))
					{
						SortedList<string, string> wParameterValues = new SortedList<string, string>();
						if (Arguments.IsSet("ParameterValues"))
						{
							// Each pipe-separated name=value entry becomes one pair, and entries
							// without '=' are skipped. Only the first two pieces of Split('=') are
							// kept, so "Jahr=a=b" stores "a". A repeated name makes SortedList.Add
							// throw.
							foreach (string ParameterRaw in Arguments["ParameterValues"].Split('|'))
							{
								if (ParameterRaw.Contains("="))
								{
									string[] splitted = ParameterRaw.Split('=');
									wParameterValues.Add(splitted[0], splitted[1]);
								}
							}
						}
						// Parameters is read as consecutive Typ|Name|Caption triples; i counts the
						// position inside the current triple.
						string[] rawParameter = Arguments["Parameters"].Split('|');

						List<ParamaterSplit> rawSplitted = new List<ParamaterSplit>();
						int i =0;
						ParamaterSplit current = null;
						foreach (string raw in rawParameter)
						{
							switch (i++)
							{
								case 0:
									current = new ParamaterSplit();
									current.Typ = raw;
									break;
								case 1:
									current.Name = raw;
									break;
								case 2:
									current.Caption = raw;
									// A parameter is added only once its caption arrives, so a
									// trailing incomplete group is dropped: "String|Kunde|Kunde
									// Nr|Int|Jahr" yields just the Kunde parameter.
									rawSplitted.Add(current);
									i = 0;
									break;
							}
						}

						foreach (ParamaterSplit para in rawSplitted)
						{
							// A parameter without a matching ParameterValues entry starts with an
							// empty value; the type name is parsed case-insensitively.
							de.Parameters.Add(new DataParameter((DataParameter.DataTypes)System.Enum.Parse(typeof(DataParameter.DataTypes), para.Typ, true), para.Name, wParameterValues.Keys.Contains(para.Name)? wParameterValues[para.Name] : string.Empty, para.Caption));
						}
					}

					// Show is non-modal, unlike the ShowDialog calls in the other modes.
					new GetParameterValues(de).Show();
			}

			void Current_Exit(object sender, ExitEventArgs e)
			{
				try
				{
					// Deletes recursively; any exception, including one for a folder that is
					// already gone, is ignored.
					Directory.Delete(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\TORVIRIA.Data.ODBC.Querier", true);
				}
				catch
				{ }
			}
			#endregion // constructor

		#region methods
			/// <summary>
			/// Erstellt die Jumplist
			/// </summary>
			private void JumplistModification()
			{
				// Einstellungen für die Liste
				Jumper.ShowRecentCategory = true;
				Jumper.ShowFrequentCategory = true;

				// eigenen/spez Eintrag für die Userlist
                System.Windows.Shell.JumpPath path = new System.Windows.Shell.JumpPath();
				// The entry points to a fixed file name in the user profile folder; this code does
				// not check that the file exists.
				path.Path = Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + @"\TORVIRIA.xml.jbq";
				Jumper.JumpItems.Add(path);

				// Liste der Application übergeben
                System.Windows.Shell.JumpList.SetJumpList(System.Windows.Application.Current, Jumper);
			}
			#endregion // methods
	}

	/// <summary>
	/// Gives one shared settings instance, which is cached after the first successful load.
	/// </summary>
	public static class Settings
	{
		private static Internal.Settings current;

		public static Internal.Settings Current
		{
			get
			{
				if (current == null)
				{
					// Any exception in this block, whether from creating the folder or reading the
					// file, is swallowed and leaves current null.
					try
					{
						if (!Directory.Exists(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\DALVALIA\Querier\"))
						{ Directory.CreateDirectory(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\DALVALIA\Querier\"); }

						// Without a settings file yet, one new instance is kept and saved later.
						current = TORVIRIA.IO.Xml.SerializeFromFile<Querier.Internal.Settings>(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\DALVALIA\Querier\settings.jbqs.xml") ?? new Querier.Internal.Settings();
					}
					catch
					{ }
				}

				// Only when the settings folder cannot be made does current stay null, so each
				// access retries and returns a new default Settings instance.
				return current ?? new Querier.Internal.Settings();
			}
		}
	}
}
