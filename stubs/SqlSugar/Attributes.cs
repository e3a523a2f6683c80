// Stand-in for the SqlSugar ORM (not served by any registry here): the mapping attributes that src/ writes.
namespace SqlSugar;

/// <summary>Marks a class as a table; its subclasses (dataviews) read and write the same table.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SugarTableAttribute(string tableName) : Attribute
{
    public string TableName { get; } = tableName;
    public bool IsDisabledUpdateAll { get; set; }
}

public enum OrderByType { Asc, Desc }

/// <summary>An index over one or two columns; a unique one refuses a duplicate on insert.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class SugarIndexAttribute : Attribute
{
    public SugarIndexAttribute(string indexName, string fieldName, OrderByType sortType, bool unique = false)
    {
        IndexName = indexName;
        Fields = [fieldName];
        IsUnique = unique;
    }

    public SugarIndexAttribute(string indexName, string fieldName1, OrderByType sortType1, string fieldName2, OrderByType sortType2, bool unique = false)
    {
        IndexName = indexName;
        Fields = [fieldName1, fieldName2];
        IsUnique = unique;
    }

    public string IndexName { get; }
    public string[] Fields { get; }
    public bool IsUnique { get; }
}

[AttributeUsage(AttributeTargets.Property)]
public class SugarColumnAttribute : Attribute
{
    public string? ColumnName { get; set; }
    public int Length { get; set; }
    public string? ColumnDataType { get; set; }
    public string? DefaultValue { get; set; }
    public bool IsNullable { get; set; }
    public string? ColumnDescription { get; set; }
    /// <summary>Left out of inserts: a new row takes <see cref="DefaultValue"/>.</summary>
    public bool IsOnlyIgnoreInsert { get; set; }
    /// <summary>Not a column at all.</summary>
    public bool IsIgnore { get; set; }
    public bool IsArray { get; set; }
    public Type? SqlParameterDbType { get; set; }
}

public enum NavigateType { OneToOne, OneToMany, ManyToMany }

/// <summary>
/// A navigation: one-to-one by the named key of this row, one-to-many by the named key of the child,
/// or many-to-many through a mapping table whose two named columns hold this row's id and the other's.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class NavigateAttribute : Attribute
{
    public NavigateAttribute(NavigateType navigateType, string name)
    {
        NavigateType = navigateType;
        Name = name;
    }

    public NavigateAttribute(Type mappingType, string typeAId, string typeBId)
    {
        NavigateType = NavigateType.ManyToMany;
        MappingType = mappingType;
        Name = typeAId;
        MappingBId = typeBId;
    }

    public NavigateType NavigateType { get; }
    public string Name { get; }
    public Type? MappingType { get; }
    public string? MappingBId { get; }
}

/// <summary>What a data-change log receives.</summary>
public class DiffLogModel
{
    public object? BeforeData { get; set; }
    public object? AfterData { get; set; }
    public string? Sql { get; set; }
    public object? Parameters { get; set; }
    public object? BusinessData { get; set; }
    public TimeSpan? Time { get; set; }
    public string? DiffType { get; set; }
}
