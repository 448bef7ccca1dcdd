using DbCashManager.Download.DBCashManagerTableDefs;

namespace DbCashManager
{
    /// <summary>Runs statements on the till's database, in the order given.</summary>
    public class ActionStatements
    {
        private readonly SymeLorEntities _db;

        public ActionStatements(SymeLorEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Writes each statement's row. A document line goes under the document written by an
        /// earlier statement of the same call, once that document has its ID, and counts
        /// against the line it returns.
        /// </summary>
        public void Execute(params StatementDefinition[] statements)
        {
            Documents document = null;
            foreach (var statement in statements)
            {
                switch (statement.Code)
                {
                    case StatementCodes.InsertOrUpdateCashOperationDocuments:
                        document = (Documents)statement.Entity;
                        _db.Documents.SingleMerge(document);
                        break;
                    case StatementCodes.InsertCashOperationDocumentLines:
                        var line = (DocumentLines)statement.Entity;
                        if (document != null)
                            line.DocumentId = document.ID;
                        _db.DocumentLines.SingleInsert(line);
                        _db.MarkReturned(line);
                        _db.SaveChanges();
                        break;
                }
            }
        }
    }
}
