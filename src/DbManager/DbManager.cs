using System.Linq;
using DbManager.DbOperatons;

namespace DbManager
{
    /// <summary>Operations on the documents of the central database.</summary>
    public class DbManager
    {
        /// <summary>
        /// Confirms the document: it and its lines are closed, the lines confirmed.
        /// </summary>
        /// <param name="ownTransaction">Whether to run in a transaction of its own; false inside the caller's.</param>
        public void ConfirmDocument(DatabaseEntities db, long documentId, bool ownTransaction)
        {
            if (ownTransaction)
            {
                db.ExecuteTransaction(transaction => confirm(db, documentId));
            }
            else
            {
                confirm(db, documentId);
            }
        }

        private static void confirm(DatabaseEntities db, long documentId)
        {
            db.Documents.Single(d => d.ID == documentId).Closed = true;
            foreach (var line in db.DocumentLines.Where(l => l.DocumentId == documentId))
            {
                line.Closed = true;
                line.Confirmed = true;
            }
            db.SaveChanges();
        }
    }
}
