/*
 * Fills an order list in the first sheet of the template, starting at row 47. Items are merged by
 * Product, Remarks and Position, and the merged rows are sorted by Product. Column E holds how
 * many input items share that combination.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meldator.Bim2.Common.Api.ExcelExportApi.Exceptions;
using Meldator.Bim2.Common.CadLink;

namespace Meldator.Bim2.Common.Api.ExcelExportApi {
	public class OrderListExporter : ExporterBase<IEnumerable<OrderListItem>> {
		public OrderListExporter(string templatePath, string language, string fallbackLanguage)
			: base(Path.Combine(templatePath, language + ".xlsx"), Path.Combine(templatePath, fallbackLanguage + ".xlsx")) { }

		public override void Write(IEnumerable<OrderListItem> data) {
			if (data == null || data.Count() == 0) {
				throw new NoDataException();
			}

			// Used only for counting in column E; the ordering has no effect on the counts.
			IOrderedEnumerable<OrderListItem> totalItems = data.OrderBy(x => x.Product);
			// Each group becomes one row, shown through its first item. For example, three items
			// with Product "X", the same Remarks and Position 1 give one row with E = 3.
			IOrderedEnumerable<OrderListItem> groupedData = data
				.GroupBy(x => x.Product + "-" + x.Remarks + "-" + x.Position)
				.Select(g => g.First())
				.Distinct()
				.OrderBy(x => x.Product);

			base.ActivateSheet(0);

			uint rowIndex = 47;
			foreach (OrderListItem item in groupedData) {
				//Assemblies Export
				this.SetCellValue("A", rowIndex, item.Position);
				this.SetCellValue("B", rowIndex, item.Brand);
				this.SetCellValue("C", rowIndex, item.Product);
				this.SetCellValue("D", rowIndex, item.ArticleNumber);
				// This matches the three fields one by one, not by the joined key used for
				// grouping.
				this.SetCellValue("E", rowIndex, totalItems.Count(x => x.Product == item.Product && x.Remarks == item.Remarks && x.Position == item.Position));
				this.SetCellValue("F", rowIndex, item.Remarks);
				rowIndex++;

			}

		}
	}
}
