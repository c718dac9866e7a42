/*
 * Fills a part list in the first sheet of the template, starting at row 4. Items are merged by
 * Product, Remarks and Position and sorted by Product, with column E holding how many items share
 * each combination. After row 33, writing skips ahead to row 36, so template rows 34 and 35 are
 * left untouched.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meldator.Bim2.Common.Api.ExcelExportApi.Exceptions;
using Meldator.Bim2.Common.CadLink;

namespace Meldator.Bim2.Common.Api.ExcelExportApi {

	public sealed class PartListExporter : ExporterBase<IEnumerable<OrderListItem>> {
		public PartListExporter(string templatePath, string language, string fallbackLanguage)
			: base(Path.Combine(templatePath, language + ".xlsx"), Path.Combine(templatePath, fallbackLanguage + ".xlsx")) { }

		public override void Write(IEnumerable<OrderListItem> data) {
			if (data == null || data.Count() == 0) {
				throw new NoDataException();
			}

			// Used only to count matching items for column E; the sort order does not matter.
			IOrderedEnumerable<OrderListItem> totalItems = data.OrderBy(x => x.Product);
			// Items joined into the same Product-Remarks-Position key become one row, represented
			// by the first item of the group.
			IOrderedEnumerable<OrderListItem> groupedData = data
				.GroupBy(x => x.Product + "-" + x.Remarks + "-" + x.Position)
				.Select(g => g.First())
				.Distinct()
				.OrderBy(x => x.Product);

			base.ActivateSheet(0);

			uint rowIndex = 4;
			foreach (OrderListItem item in groupedData) {
				//Assemblies Export
				this.SetCellValue("A", rowIndex, item.Position);
				this.SetCellValue("B", rowIndex, item.Brand);
				this.SetCellValue("C", rowIndex, item.Product);
				this.SetCellValue("D", rowIndex, item.ArticleNumber);
				this.SetCellValue("E", rowIndex, totalItems.Count(x => x.Product == item.Product && x.Remarks == item.Remarks && x.Position == item.Position));
				this.SetCellValue("F", rowIndex, item.Remarks);
				// After writing row 33, the index becomes 35 and then 36 after the increment, so
				// rows 34 and 35 are skipped.
				if (rowIndex == 33) {
					rowIndex = rowIndex + 2;
				}
				rowIndex++;
			}
		}
	}
}
