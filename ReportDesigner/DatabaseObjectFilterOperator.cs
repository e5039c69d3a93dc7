namespace ReportDesigner
{
    /// <summary>
    /// How FilterForm's value is compared with the names of a database object category.
    /// </summary>
    public enum DatabaseObjectFilterOperator
    {
        Contains,
        Equal,
        StartsWith,
        EndsWith,
        NotContain
    }
}
