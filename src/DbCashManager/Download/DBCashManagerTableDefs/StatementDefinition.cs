namespace DbCashManager.Download.DBCashManagerTableDefs
{
    /// <summary>One statement for ActionStatements: its code and the row it writes.</summary>
    public class StatementDefinition
    {
        public StatementDefinition(StatementCodes code)
        {
            Code = code;
        }

        public StatementCodes Code { get; }

        public object Entity { get; private set; }

        public StatementDefinition Set(object entity)
        {
            Entity = entity;
            return this;
        }
    }
}
