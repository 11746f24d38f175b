/*
 * Describes one rule for locking and coloring spreadsheet columns and rows. It holds the cell
 * range it covers and the cell references that give column and row counts. It also holds a color
 * and transparency flag for each of protected columns, unprotected columns and protected rows, and
 * whether to protect, color or both. Defaults are set in the parameterless constructor and
 * repeated in the null branch of the copy constructor, so the two sets must be changed together.
 */
using System;
using System.Drawing;

namespace BrivaRel.GarvaNor
{
	[Serializable]
	public class SSDataDrivenColumnProtection
	{
		public SSDataDrivenColumnProtection()
		{
			this.UniqueID = Guid.NewGuid();

			this.Description = "";

			this.CellRangeToProtect = "";

			this.CellRefNumberOfColumnsToProtect = "";
			this.CellRefNumberOfRowsToUnprotect = "";

			// Colors are kept as ARGB integers from Color.ToArgb, which keeps the property a plain
			// int; Color.FromArgb turns it back into a Color.
			this.ProtectedColumnsColor = Color.Yellow.ToArgb();
			this.ProtectedColumnsIsTransparent = false;

			this.UnprotectedColumnsColor = Color.LightGreen.ToArgb();
			this.UnprotectedColumnsIsTransparent = false;

			this.ProtectedRowsColor = Color.Gray.ToArgb();
			this.ProtectedRowsIsTransparent = false;

			this.ColumnLockingType = enumColumnLockingType.ProtectAndColor;
		}

		/// <summary>
		/// ProtectAndColor is first, so it has the value 0 and is what an unset field of this enum
		/// holds.
		/// </summary>
		public enum enumColumnLockingType
		{
			ProtectAndColor,
			OnlyProtect,
			OnlyColor
		}

		public SSDataDrivenColumnProtection(SSDataDrivenColumnProtection objCopyFrom)
		{
			if (objCopyFrom != null)
			{
				// The copy keeps the source's UniqueID rather than getting a new one, so the
				// source and the copy share one ID.
				this.UniqueID = objCopyFrom.UniqueID;
				this.Description = objCopyFrom.Description;
				this.CellRangeToProtect = objCopyFrom.CellRangeToProtect;
				this.CellRefNumberOfColumnsToProtect = objCopyFrom.CellRefNumberOfColumnsToProtect;
				this.CellRefNumberOfRowsToUnprotect = objCopyFrom.CellRefNumberOfRowsToUnprotect;
				this.ProtectedColumnsColor = objCopyFrom.ProtectedColumnsColor;
				this.ProtectedColumnsIsTransparent = objCopyFrom.ProtectedColumnsIsTransparent;
				this.UnprotectedColumnsColor = objCopyFrom.UnprotectedColumnsColor;
				this.UnprotectedColumnsIsTransparent = objCopyFrom.UnprotectedColumnsIsTransparent;
				this.ProtectedRowsColor = objCopyFrom.ProtectedRowsColor;
				this.ProtectedRowsIsTransparent = objCopyFrom.ProtectedRowsIsTransparent;
				this.ColumnLockingType = objCopyFrom.ColumnLockingType;
			}
			else
			{
				// A null source yields the same defaults as the parameterless constructor,
				// including a fresh UniqueID.
				this.UniqueID = Guid.NewGuid();
				this.Description = "";
				this.CellRangeToProtect = "";
				this.CellRefNumberOfColumnsToProtect = "";
				this.CellRefNumberOfRowsToUnprotect = "";
				this.ProtectedColumnsColor = Color.Yellow.ToArgb();
				this.ProtectedColumnsIsTransparent = false;
				this.UnprotectedColumnsColor = Color.LightGreen.ToArgb();
				this.UnprotectedColumnsIsTransparent = false;
				this.ProtectedRowsColor = Color.Gray.ToArgb();
				this.ProtectedRowsIsTransparent = false;
				this.ColumnLockingType = enumColumnLockingType.ProtectAndColor;
			}
		}

		public Guid UniqueID { get; set; }
		public string Description { get; set; }
		public string CellRangeToProtect { get; set; }

		public string CellRefNumberOfColumnsToProtect { get; set; }
		public string CellRefNumberOfRowsToUnprotect { get; set; }

		public int ProtectedColumnsColor { get; set; }
		public bool ProtectedColumnsIsTransparent { get; set; }

		public int UnprotectedColumnsColor { get; set; }
		public bool UnprotectedColumnsIsTransparent { get; set; }

		public int ProtectedRowsColor { get; set; }
		public bool ProtectedRowsIsTransparent { get; set; }

		public enumColumnLockingType ColumnLockingType { get; set; }
	}
}
