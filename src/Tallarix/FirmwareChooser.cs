/*
 * Lets the user pick a firmware file (*.amn or *.ams) and passes the chosen path, or an empty
 * string, to the FileChosen callback. On Windows it loads System.Windows.Forms from the
 * application folder and drives its OpenFileDialog entirely through reflection on a separate STA
 * thread. When that assembly is unavailable it falls back to a GTK FileChooserDialog run on the
 * GTK main loop. In online mode no dialog is shown and FileChosen receives an empty string at
 * once. The last chosen folder is kept in _filePath for the next Windows dialog.
 */
using System;
using Gtk;
using System.Threading;
using Shared;
using System.IO;
using System.Reflection;

namespace Tallarix
{
	class FirmwareChooser
	{
		/// <summary>
		/// Mirrors the numbering of the WinForms DialogResult, so the result of the reflected
		/// ShowDialog call can be cast and compared with OK.
		/// </summary>
		private enum DialogResult
		{
			None = 0,
			OK = 1,
			Cancel = 2,
			Abort = 3,
			Retry = 4,
			Ignore = 5,
			Yes = 6,
			No = 7
		}

		/// <summary>
		/// Shared by all instances and reassigned by each constructor on Windows. A null value
		/// selects the GTK dialog path.
		/// </summary>
		private static Assembly _winFormsAssembly;

		private readonly Window _parentWindow;
		private string _filePath;

		public FirmwareChooser(Window w)
		{
			_parentWindow = w;

			if (Utils.IsItWindows())
			{
				InitWinFormsAssembly();
			}
		}

		public void CallFirmwareChooser()
		{
			string fileName = string.Empty;
			var windowsOpenFileDialogStatus = false;

			if (OperationMode.Get() != OperationModeEnum.Online || !BrandingResourceResolver.CheckFeature("OnlineMode"))
			{
				if (Utils.IsItWindows() && _winFormsAssembly != null)
				{
					// The outer thread is not joined, so CallFirmwareChooser returns at once and
					// FileChosen later runs on this background thread, not on the GTK thread.
					new Thread(() =>
					{
						var windowsDialogThread = new Thread(() => CallOpenDialog(out fileName, out windowsOpenFileDialogStatus));
						// WinForms dialogs require a single-threaded apartment, hence the
						// dedicated STA thread.
						windowsDialogThread.SetApartmentState(ApartmentState.STA);
						windowsDialogThread.Start();
						windowsDialogThread.Join();
						FileChosen(fileName);
					}).Start();
				}

				// Reached on Windows only when the WinForms assembly failed to load, and always on
				// other systems, where the assembly is never loaded.
				if(!windowsOpenFileDialogStatus && _winFormsAssembly == null)
				{
					// Queued onto the GTK main loop because the GTK dialog must run there;
					// FileChosen is called on that thread too.
					Application.Invoke((a, b) =>
						{
							CallFileChooser(out fileName);
							FileChosen(fileName);
						});
				}
			}
			else
			{
				FileChosen(fileName);
			}
		}

		private void InitWinFormsAssembly()
		{
			try
			{
				_winFormsAssembly = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + "\\System.Windows.Forms.dll");
			}
			catch (Exception)
			{
				_winFormsAssembly = null;
			}
		}

		private void CallOpenDialog(out string fileName, out bool status)
		{
			fileName = string.Empty;

			try
			{
				var openFileDialogType = _winFormsAssembly.GetType("System.Windows.Forms.OpenFileDialog");
				var openFileDialogInstance = Activator.CreateInstance(openFileDialogType);

				var arguments = new Type[] { };
				var showDialogMethod = openFileDialogType.GetMethod("ShowDialog", arguments);

				if(string.IsNullOrEmpty(_filePath))
				{
					_filePath = AppDomain.CurrentDomain.BaseDirectory + "\\";
				}

				var titleProperty = openFileDialogType.GetProperty("Title", BindingFlags.Public | BindingFlags.Instance);
				if (titleProperty != null && titleProperty.CanWrite)
				{
					titleProperty.SetValue(openFileDialogInstance, "Choose Firmware to update", null);
				}

				var initialDirectoryProperty = openFileDialogType.GetProperty("InitialDirectory", BindingFlags.Public | BindingFlags.Instance);
				if (initialDirectoryProperty != null && initialDirectoryProperty.CanWrite)
				{
					initialDirectoryProperty.SetValue(openFileDialogInstance, _filePath, null);
				}

				var filterProperty = openFileDialogType.GetProperty("Filter", BindingFlags.Public | BindingFlags.Instance);
				if (filterProperty != null && filterProperty.CanWrite)
				{
					filterProperty.SetValue(openFileDialogInstance, "AMN files (*.amn;*.ams)|*.amn;*.ams", null);
				}

				var filterIndexProperty = openFileDialogType.GetProperty("FilterIndex", BindingFlags.Public | BindingFlags.Instance);
				if (filterIndexProperty != null && filterIndexProperty.CanWrite)
				{
					filterIndexProperty.SetValue(openFileDialogInstance, 1, null);
				}

				var restoreDirectory = openFileDialogType.GetProperty("RestoreDirectory", BindingFlags.Public | BindingFlags.Instance);
				if (restoreDirectory != null && restoreDirectory.CanWrite)
				{
					restoreDirectory.SetValue(openFileDialogInstance, true, null);
				}

				// ShowDialog blocks this STA thread until the dialog closes. FileName is read only
				// on OK; otherwise fileName stays empty.
				if ((DialogResult)showDialogMethod.Invoke(openFileDialogInstance, BindingFlags.InvokeMethod, null, arguments, null) == DialogResult.OK)
				{
					var fileNameProperty = openFileDialogType.GetProperty("FileName", BindingFlags.Public | BindingFlags.Instance);
					fileName = fileNameProperty.GetValue(openFileDialogInstance, null).ToString();
				}

				_filePath = Path.GetDirectoryName(fileName);

				// Set to true once the dialog has run without an exception, whether or not a file
				// was picked.
				status = true;
			}
			catch (Exception)
			{
				status = false;
			}
		}

		private void CallFileChooser(out string fileName)
		{
			fileName = string.Empty;

			var dialog = new FileChooserDialog("Choose Firmware to update",
				_parentWindow,
				FileChooserAction.Open,
				"Close", ResponseType.Close, "Open", ResponseType.Accept);

			var filter = new FileFilter();
			filter.Name = "AMN files";
			filter.AddPattern("*.amn");
			filter.AddPattern("*.ams");
			dialog.Filter = filter;

			if (dialog.Run() == (int)ResponseType.Accept)
			{
				fileName = dialog.Filename;
			}

			dialog.Destroy();
		}

		public Action<string> FileChosen;
	}
}
