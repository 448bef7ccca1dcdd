using System;
using System.IO;
using System.Linq;
using DbManager.DbOperatons;
using Xunit;

namespace SymeLor.Tests
{
    public class CentralDatabaseTests
    {
        [Fact]
        public void AnInvoiceWrittenCentrallyIsConfirmedWithItsLines()
        {
            var folder = Path.Combine(Path.GetTempPath(), "SymeLor.Tests", Environment.ProcessId.ToString());
            var dbName = "Central" + Guid.NewGuid().ToString("N");

            using (var db = new DatabaseEntities(true, 60, folder, dbName, "sa", ""))
            {
                db.ExecuteTransaction(transaction =>
                {
                    var invoice = new Documents { Code = "F1" };
                    db.Documents.Add(invoice);
                    db.SaveChanges();
                    db.DocumentLines.Add(new DocumentLines { DocumentId = invoice.ID, Description = "Pane" });
                    db.DocumentLines.Add(new DocumentLines { DocumentId = invoice.ID, Description = "Latte" });
                    db.SaveChanges();

                    new DbManager.DbManager().ConfirmDocument(db, invoice.ID, false);
                });
            }

            using (var db = new DatabaseEntities(true, 60, folder, dbName, "sa", ""))
            {
                Assert.True(db.Documents.Single().Closed);
                Assert.All(db.DocumentLines.ToList(), line => Assert.True(line.Closed && line.Confirmed));
            }
        }
    }
}
