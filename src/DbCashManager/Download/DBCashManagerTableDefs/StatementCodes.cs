namespace DbCashManager.Download.DBCashManagerTableDefs
{
    /// <summary>What a statement run by SymeLorEntities.ActionStatements_ writes.</summary>
    public enum StatementCodes
    {
        /// <summary>Inserts the Documents row, or updates it when its ID exists.</summary>
        InsertOrUpdateCashOperationDocuments,
        /// <summary>Inserts the DocumentLines row under the document written before it.</summary>
        InsertCashOperationDocumentLines
    }
}
