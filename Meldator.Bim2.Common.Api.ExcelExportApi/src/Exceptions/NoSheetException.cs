/*
 * Reports a sheet index at or beyond the workbook's worksheet count, keeping the rejected index in
 * Index.
 */
using System;

namespace Meldator.Bim2.Common.Api.ExcelExportApi.Exceptions {
   public class NoSheetException : Exception {
      public readonly int Index;

      public NoSheetException(int index) : base(string.Format("The workbook does not contain a sheet with index: {0}", index))
      {
         this.Index = index;
      }
   }
}
