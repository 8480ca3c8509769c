using System;
using System.ComponentModel;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;
using Zentevik.Pronto.Editor.Dialogs;
using PrintDocument=System.Drawing.Printing.PrintDocument;
using PrintPageEventArgs=System.Drawing.Printing.PrintPageEventArgs;

namespace Zentevik.Pronto.Editor.Framework
{
	/// <summary>
	/// This class holds all of the components and functions for the
	/// 'My Database' tab page in the Database Toolbox.
	/// </summary>
	public partial class MyDatabaseView : CustomTabPage
	{
		private enum DatabasePaneType
		{
			Unknown,
			MyDatabase,
			ComponentProperties,
			ComponentFunctions,
			ComponentTrash,
		}
        
		enum DgvColumnClicked
		{
			BrandName = 1,
			DeviceTypeName = 2,
			ModelName = 3,
			ControlType = 4,
		}
        
		enum DgvFunctionColumnClicked
		{
			FunctionName = 1,
			IrCode = 2,
			SerialCode = 3,
			Duration = 4,
			RepeatFlag = 5
		}

		// this order is different from the one in the DataGrid
		public enum FunctionColumnHeaders 
		{
		    [StringValue("CodeLinkId")]
			CodeLinkId = 0,
			[StringValue("Function")]
			FunctionName = 2,
			[StringValue("Internal Data")]
			IrCode = 3,
			[StringValue("Duration")]
			Duration = 4,
			[StringValue("IsRCSCode")]
			IsRCSCode = 5,
			[StringValue("Serial Command")]
			SerialCode = 6,
			[StringValue("Repeat Interval")]
			Delay = 7,
			[StringValue("Repeat")]
			RepeatFlag = 8,
			[StringValue("Serial Code Type")]
			SerialCodeType = 9,
			[StringValue("Test")]
			Test = 10,
			[StringValue("Learn")]
			Learn = 11,
			[StringValue("Data")]
			ProtectedCode = 100,
			[StringValue("")]
			OutOfSync = 12,
			[StringValue("ControlType")]
			ControlType = 13,
			[StringValue("Source")]
			Source = 14,
			[StringValue("Ratings")]
			Ratings = 15,
			[StringValue("DummyColumn")]
			DummyColumn = 101,
			[StringValue("ToolTipText")]
			ToolTipText = 102
		}

		private class ProgressStatus
		{
			public static string Success = "0";
			public static string Failure = "1";
		}
		
		/// <summary>
		/// Returns false without opening the conflict view when the row's OutOfSync cell does not
		/// hold the warning bitmap, when its CodeLinkId does not parse as an integer, or when
		/// either id is negative. The bitmap test compares references, so the cell must hold the
		/// same bitmap instance.
		/// </summary>
		private bool ShowConflictFunction(int rowindex)
		{
			if(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.OutOfSync.ToString()].Value != this.bmpWarning) //not out of sync
				return false;
			
            int conflictLinkId = -1;
			// Try to get the conflicting SetOfCodesID.
			if(!Int32.TryParse(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.CodeLinkId.ToString()].Value.ToString(),out conflictLinkId))
				return false;

			// Negative ids come from the grid counters below and mark rows that have no stored
			// record yet, so there is nothing to compare them against.
			if(conflictLinkId < 0 || this.currentComponentId < 0)
				return false;
            string functionName = this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.FunctionName.ToString()].EditedFormattedValue.ToString();
			// Get the Ir data from the grid.
			switch (this.componentControlType)
			{
				case DeviceControlType.IR:
					string i_irData = this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.IrCode.ToString()].Value.ToString();
					IrDuration i_duration = InterpretGridIrDuration(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.Duration.ToString()].EditedFormattedValue.ToString());
					bool i_RcsCode = DatabaseAccess.InterpretDbStringProtected(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.IsRCSCode.ToString()].Value.ToString());
					conflictResolution.ShowConflictIr((Int32)this.currentComponentId, conflictLinkId, functionName, i_irData, i_duration, i_RcsCode);
                    break;
				case DeviceControlType.Serial:
					string s_code = this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.SerialCode.ToString()].Value.ToString();
					bool s_repeat = InterpretGridRepeatFlag(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.RepeatFlag.ToString()].Value.ToString());
					// The serial repeat delay is read from the Duration column, the same cell that
					// holds the IR duration.
					UInt32 s_delay = InterpretGridRepeatDelay(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.Duration.ToString()].EditedFormattedValue.ToString());
					SerialCommandType s_commandType = DatabaseAccess.InterpretDbStringSerialCommandType(this.componentFunctionsDataGrid.Rows[rowindex].Cells[FunctionColumnHeaders.SerialCodeType.ToString()].EditedFormattedValue.ToString());
					conflictResolution.ShowConflictRs((Int32)this.currentComponentId, conflictLinkId, functionName, s_code, s_repeat, s_delay, s_commandType);
                    break;
			}

			return true;
		}
		
		/// <summary>
		/// Both counters start at -100 and stay negative so ids given to new grid rows never equal
		/// an id that ProntoDataSet assigns. They are static, so every instance of this view draws
		/// from the same sequence.
		/// </summary>
		static private int setofCodesIdCounter = -100; // new DataGrid rows adds a row first then tries to add an empty SetOfCodes
		static private int codeLinkIdCounter = -100;   // whereas ProntoDataSet will not have a code_link/setofcodes with id 0;
		                                               // so using negative values in the grid. 
		private class LearnIrWorkerArgs
		{
			/// <summary>
			/// When set to true, learning will happen with default options, and 
			/// will return immediately after complete. Note that this could end up
			/// leaving the device in edit mode. Will typically be true only in macro recording mode
			/// </summary>
			public Boolean fastLearn;
			/// <summary>
			/// When set to true, learning will not wait for confirmation that transmission completed
			/// before moving on
			/// </summary>
			public Boolean rawLearn;
			public String functionName;
			public String ProntoType;
			public String errMessage; //out variable
		}

		private enum CurrentOperation
		{
			NoOperation,
			TestIr,
			FastTestIr,
			LearnIr,
			FastLearnIr,
		}
	}
}
