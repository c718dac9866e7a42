/*
 * Fills a copy of an Excel template held in memory and writes it to a file. The constructor reads
 * the template bytes into a memory stream and opens that stream as an editable spreadsheet. A
 * subclass's Write must call ActivateSheet before any SetCellValue, because cells go into the
 * active sheet's data. Save commits the document, closes it and copies the stream to disk, so it
 * has to be the last call on an instance. Dispose releases the document and the stream.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Meldator.Bim2.Common.Api.ExcelExportApi.Exceptions;

namespace Meldator.Bim2.Common.Api.ExcelExportApi {
   public abstract class ExporterBase<T> : IDisposable {
      #region Fields
      private MemoryStream outputStream = null;
      private SpreadsheetDocument activeDocument = null;
      private WorksheetPart activeWorkSheet = null;
      private SheetData activeSheet = null;
      private bool isDisposed = false;

      protected readonly string TemplateFile;
      #endregion

      #region Constructors
      /// <summary>
      /// If templateFile is missing, fallBackTemplateFile is used instead; if both are missing, the
      /// error message still names the first path.
      /// </summary>
      public ExporterBase(string templateFile, string fallBackTemplateFile)
      {
         TemplateFile = templateFile;
         if (!File.Exists(TemplateFile))
         {
            TemplateFile = fallBackTemplateFile;
         }
         if (!File.Exists(TemplateFile)) {
            throw new FileNotFoundException("Template " + templateFile + " does not exist");
         }

         // Runs last, so the document only opens once a template path that exists has been chosen.
         PrepareTemplate();
      }
      #endregion

      #region Public Methods
      /// <summary>
      /// Safe to call more than once because of the isDisposed flag; after Save, only the stream is
      /// still open to release.
      /// </summary>
      public void Dispose() {
         if (isDisposed) {
            return;
         }
         // Dispose Activated Document
         this.activeDocument?.Dispose();
         // Dispose Memory Stream
         this.outputStream?.Dispose();

         isDisposed = true;
      }

      public abstract void Write(T data);

      public void Save(string savePath) {
         if (this.activeDocument == null) {
            throw new InvalidOperationException("Document cannot be opened");
         }

         //Save and dispose all
         this.activeDocument.Save();
         // Clearing these fields ends editing: a second Save throws InvalidOperationException, and
         // later cell writes find no active sheet.
         this.activeDocument.Dispose();
         this.activeDocument = null;
         this.activeWorkSheet = null;
         this.activeSheet = null;

         //Make sure that directory Exists
         FileInfo fi = new FileInfo(savePath);
         if (!fi.Directory.Exists) {
            fi.Directory.Create();
         }

         //Output Modified stream
         using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.Write)) {
            // The stream must be rewound first; otherwise CopyTo would start at the stream's
            // current position instead of at the start of the workbook.
            this.outputStream.Position = 0;
            this.outputStream.CopyTo(fs);
         }
      }
      #endregion

      #region Internal Methods
      /// <summary>
      /// index is a zero-based position in WorkbookPart.WorksheetParts; the sheet that was active
      /// before is saved first so its edits are not lost.
      /// </summary>
      protected void ActivateSheet(int index) {
         if (this.activeWorkSheet != null) {
            //Save current worksheet changes
            this.activeWorkSheet.Worksheet.Save();
         }

         //Save current Document Changes
         this.activeDocument.Save();

         //Load selected sheet
         var sheets = this.activeDocument.WorkbookPart.WorksheetParts;

         // For example, a template with one worksheet accepts only index 0; index 1 gives 1 <= 1
         // and throws.
         if (sheets.Count() <= index) {
            throw new NoSheetException(index);
         }

         this.activeWorkSheet = sheets.ElementAt(index);
         // Takes the first SheetData of the worksheet; First throws if the worksheet has none.
         this.activeSheet = this.activeWorkSheet.Worksheet.Elements<SheetData>().First();
      }

      private void PrepareTemplate() {
         // Open the Template file and save the output to a Stream
         byte[] templateBytes = File.ReadAllBytes(TemplateFile);

         this.outputStream = new MemoryStream();
         // The document is opened editable on this stream, so every save lands in outputStream,
         // and the template file on disk is never changed.
         this.outputStream.Write(templateBytes, 0, templateBytes.Length);

         // Open output stream as a spreadsheet document
         this.activeDocument = SpreadsheetDocument.Open(this.outputStream, true);

         if (this.activeDocument == null) {
            throw new InvalidOperationException("Document cannot be opened");
         }
      }

      protected void SetCellValue(string column, uint rowIndex, string value) {
         this.SetCellValue(column, rowIndex, CellValues.String, new CellValue(value));
      }

      protected void SetCellValue(string column, uint rowIndex, int value)
      {
         this.SetCellValue(column, rowIndex, CellValues.Number, new CellValue(value));
      }

      /// <summary>
      /// Looks up the row by RowIndex and the cell by a reference built from column and row (for
      /// example "C" and 47 give "C47"), creating either one when missing. An existing cell keeps
      /// its place and gets its type and value replaced. A new row or cell is appended after those
      /// already present.
      /// </summary>
      private void SetCellValue(string column, uint rowIndex, CellValues valueType, CellValue value)
      {
         Row row = this.activeSheet.Elements<Row>().FirstOrDefault(r => r.RowIndex == rowIndex);
         if (row == null) {
            row = new Row {
               RowIndex = rowIndex
            };
            this.activeSheet.Append(row);
         }

         var cellReference = string.Format("{0}{1}", column, rowIndex);

         var cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference.Value == cellReference);
         if (cell == null) {
            cell = new Cell { CellReference = cellReference };
            row.Append(cell);
         }

         cell.DataType = new EnumValue<CellValues>(valueType);
         cell.CellValue = value;
      }
      #endregion
   }
}
