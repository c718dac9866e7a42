/*
 * Signals that an exporter was given a null or empty list of items.
 */
using System;

namespace Meldator.Bim2.Common.Api.ExcelExportApi.Exceptions {
   public class NoDataException : Exception {
      public NoDataException() {

      }
   }
}
