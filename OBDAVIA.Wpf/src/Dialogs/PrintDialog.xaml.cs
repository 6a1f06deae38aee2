/*
 * A print dialog that previews a FlowDocument, lists usable printers and prints to the one chosen.
 * The constructor loads the document into the viewer and fills the printer list. The orientation
 * handler swaps the document's page width and height to match the toggle. The print handler
 * resolves the selected name to a print queue, sizes the pages from the queue's media size and
 * sends the paginated document. The preferences handler opens the printer driver's own settings
 * dialog through Win32 calls.
 */
using Quarovel.Wpf.Controls;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

namespace OBDAVIA.Wpf.Dialogs
{
	/// <summary>
	/// Interaction logic for PrintDialog.xaml
	/// </summary>
	internal partial class PrintDialog : VelbebexWindow
	{
		public PrintDialog(FlowDocument document)
		{
			InitializeComponent();

			// The assignment goes through the application dispatcher, so the viewer is set on the
			// UI thread.
			Application.Current.Dispatcher.Invoke(() => FlowDocumentViewer.Document = document);

			// A document that is already wider than tall starts with landscape selected.
			if (document.PageWidth > document.PageHeight)
				LandscapeButton.IsChecked = true;

			// One settings object is reused to test each installed printer, and only printers
			// whose settings are valid are listed.
			PrinterSettings printerSettings = new PrinterSettings();

			foreach (string printer in PrinterSettings.InstalledPrinters)
			{
				printerSettings.PrinterName = printer;

				if (printerSettings.IsValid)
					PrinterSelector.Items.Add(printer);
			}
		}

		/// <summary>
		/// Shows the printer driver's preferences for the printer and keeps what the user chose in the settings.
		/// </summary>
		private void ShowPrinterPreferences(PrinterSettings printerSettings)
		{
			IntPtr hwnd = new WindowInteropHelper(this).Handle;
			// GetHdevmode returns a global memory handle that this method must unlock and free
			// itself, which happens at the end.
			IntPtr hDevMode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);
			IntPtr pDevMode = GlobalLock(hDevMode);
			// With mode 0 the call returns the buffer size the driver needs for its DEVMODE, and
			// that size is allocated on the next line.
			int sizeNeeded = DocumentProperties(hwnd, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero, ref pDevMode, 0);
			IntPtr devModeData = Marshal.AllocHGlobal(sizeNeeded);

			// DM_IN_BUFFER | DM_IN_PROMPT | DM_OUT_BUFFER: start from the current settings, prompt, return the result.
			if (DocumentProperties(hwnd, IntPtr.Zero, printerSettings.PrinterName, devModeData, ref pDevMode, 14) == 1)
			{
				// A return of 1 means the user confirmed the dialog, so the driver's output is
				// copied into both the printer and the page settings.
				printerSettings.SetHdevmode(devModeData);
				printerSettings.DefaultPageSettings.SetHdevmode(devModeData);
			}

			GlobalUnlock(hDevMode);
			GlobalFree(hDevMode);
			Marshal.FreeHGlobal(devModeData);
		}

		#region EventHandlers
		private void PrintButton_Click(object sender, RoutedEventArgs e)
		{
			string? printerName = ((string)PrinterSelector.SelectedItem);
			// Nothing to print to until a printer is chosen.
			if (printerName is null)
				return;
			string? printServerName = null;

			string queueName;
			// For example, "\\srv\office" splits to ["srv","office"], giving the server "\\srv"
			// and the queue "office"; local names keep a null server.
			if (printerName.StartsWith(@"\\", StringComparison.InvariantCulture))
			{
				// network printer; split unc path into print server unc path and printer name
				string[] splits = printerName.Split(@"\", StringSplitOptions.RemoveEmptyEntries);

				printServerName = @"\\" + string.Join(@"\", splits[..^1]);
				queueName = splits.Last();
			}
			else
			{
				queueName = printerName;
			}

			using (System.Printing.PrintServer printServer = new(printServerName))
			using (System.Printing.PrintQueue printQueue = new(printServer, queueName))
			{
				System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();

				printDialog.PrintQueue = printQueue;

				printDialog.PrintTicket.PageOrientation = LandscapeButton.IsChecked == true ?
					PageOrientation.Landscape : PageOrientation.Portrait;

				// Fallbacks are US Letter in 1/96-inch units (816 by 1056) when the ticket gives
				// no size.
				double pageBreakWidth = printDialog.PrintTicket.PageMediaSize.Width ?? 8.5 * 96;
				double pageBreakHeight = printDialog.PrintTicket.PageMediaSize.Height ?? 11 * 96;

				if (LandscapeButton.IsChecked == true)
				{
					// The width and height are swapped so that pagination follows the rotated
					// page.
					FlowDocumentViewer.Document.PageWidth = pageBreakHeight;
					FlowDocumentViewer.Document.PageHeight = pageBreakWidth;
				}
				else
				{
					FlowDocumentViewer.Document.PageWidth = pageBreakWidth;
					FlowDocumentViewer.Document.PageHeight = pageBreakHeight;
				}

				IDocumentPaginatorSource idpSource = FlowDocumentViewer.Document;
				printDialog.PrintDocument(idpSource.DocumentPaginator, "");
			}
			// Setting this closes the window and reports success to the code that opened it.
			DialogResult = true;
		}

		private void PreferencesButton_Click(object sender, RoutedEventArgs e)
		{
			if (PrinterSelector.SelectedIndex < 0)
				return;

			string? printerName = PrinterSelector.SelectedItem?.ToString();

			if (printerName != null)
			{
				PrinterSettings printerSettings = new PrinterSettings();
				printerSettings.PrinterName = printerName;

				ShowPrinterPreferences(printerSettings);
			}
		}

		private void Orientation_Checked(object sender, RoutedEventArgs e)
		{
			// The Checked event can fire while the XAML is still loading, before this field is
			// assigned.
			if (LandscapeButton == null)
				return;

			bool showingLandscape = LandscapeButton.IsChecked == true;
			
			// The page is swapped only when its shape disagrees with the toggle, so repeated
			// checks don't flip it back.
			if ((FlowDocumentViewer.Document.PageWidth < FlowDocumentViewer.Document.PageHeight) && showingLandscape
				|| ((!showingLandscape) && (FlowDocumentViewer.Document.PageHeight < FlowDocumentViewer.Document.PageWidth)))
			{
				var document = FlowDocumentViewer.Document;
				// For example, an 816 by 1056 page becomes 1056 by 816 when landscape is checked.
				var (height, width) = (document.PageWidth, document.PageHeight);
				document.PageWidth = width;
				document.PageHeight = height;
			}
			// The preview area swaps its two fixed dimensions to match the orientation.
			PreviewGrid.Width = showingLandscape ? 792 : 576;
			PreviewGrid.Height = showingLandscape ? 576 : 792;
		}
		#endregion

		#region Win32API
		[DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.StdCall)]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern int DocumentProperties(
			IntPtr hwnd,
			IntPtr hPrinter,
			[MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
			IntPtr pDevModeOutput,
			ref IntPtr pDevModeInput,
			int fMode);

		[DllImport("kernel32.dll", SetLastError = false)]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll", SetLastError = false)]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("kernel32.dll", SetLastError = false)]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern bool GlobalFree(IntPtr hMem);
		#endregion
	}
}
