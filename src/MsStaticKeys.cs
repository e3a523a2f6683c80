namespace BelraNo.Ms;

/// <summary>
/// Column types and lengths shared by the entities, as their mk_sys twins spell them out.
/// </summary>
public static class MsStaticKeys
{
    public const string ColumnDataTypeTinyintEnum3 = "tinyint";
    public const int ColumnLengthTinyintEnum3 = 3;

    public const string ColumnDataTypeTinyint1 = "tinyint";
    public const int ColumnLengthTinyint1 = 1;

    public const string ColumnDataTypeInt1 = "int";
    public const int ColumnLengthInt1 = 1;
}
