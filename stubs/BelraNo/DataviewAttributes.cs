// Stand-in for the BelraNo framework (not served by any registry here): the dataview attributes,
// the query models and YesOrNoEnum.
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Dataview
{
    public enum YesOrNoEnum
    {
        NO = 0,
        N = 0,
        否 = 0,
        YES = 1,
        Y = 1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DataviewAttribute : Attribute
    {
        public string? Title { get; set; }
        /// <summary>The main table's name in join expressions.</summary>
        public string? Alias { get; set; }
    }

    /// <summary>A list (and export) column: on a class it names a property, on a property it is that one.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class DataviewColumnAttribute : Attribute
    {
        public string? Name { get; set; }
        public string? Title { get; set; }
        public int Order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class DataviewFormItemAttribute : Attribute
    {
        public string? Name { get; set; }
        public string? Title { get; set; }
        public int Order { get; set; }
    }

    /// <summary>Properties left out of lists.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class QueryIgnoresAttribute(params string[] names) : Attribute
    {
        public string[] Names { get; } = names;
    }

    /// <summary>Actions (method names) removed from the controller.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NotAllowAccessActionAttribute(params string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
    }

    /// <summary>A table joined to the dataview's rows by <see cref="Expr"/>, <c>"a.X==b.Y"</c>.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class LeftJoinAttribute : Attribute
    {
        public string Alias { get; set; } = string.Empty;
        public string Expr { get; set; } = string.Empty;
        public abstract Type JoinType { get; }
    }

    public class LeftJoinAttribute<T> : LeftJoinAttribute
    {
        public override Type JoinType => typeof(T);
    }

    /// <summary>A property read from the joined table named by <see cref="Alias"/>.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JoinColumnAttribute : Attribute
    {
        public string Alias { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DataviewTreeAttribute : Attribute
    {
        public string? Title { get; set; }
        public string ParentIdFieldName { get; set; } = "Pid";
        public bool CreateApiController { get; set; } = true;
    }

    public interface IDataviewTree<T>
    {
        string GetIcon();
        long GetValue();
        string GetLabel();
        List<T> GetChildren();
    }

    /// <summary>Saving the row replaces this navigation's rows or links.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CascadeSaveAttribute : Attribute;

    [AttributeUsage(AttributeTargets.Property)]
    public class CascadeDeleteAttribute : Attribute;

    /// <summary>One condition: ops eq, like, in and notin (lists comma-separated).</summary>
    public class QueryCondition
    {
        [Required]
        public string Field { get; set; } = string.Empty;
        public string Op { get; set; } = "eq";
        public string? Value { get; set; }
    }

    public class QueryOrderBy
    {
        [Required]
        public string Field { get; set; } = string.Empty;
        public bool Desc { get; set; }
    }

    public class QueryConditionGroup
    {
        public List<QueryCondition> Items { get; set; } = [];

        public QueryConditionGroup AddWhere(string field, string op, string? value)
        {
            Items.Add(new QueryCondition { Field = field, Op = op, Value = value });
            return this;
        }
    }

    /// <summary>A page request: pages from 1; a page size of 0 returns every row.</summary>
    public class QueryPageListVo
    {
        public int PageNum { get; set; } = 1;
        public int PageRecCount { get; set; } = 20;
        public List<QueryCondition>? Conditions { get; set; }
        public List<QueryOrderBy>? OrderBy { get; set; }

        public QueryConditionGroup? GetQueryCondition() => Conditions?.Count > 0 ? new QueryConditionGroup { Items = Conditions } : null;

        public List<QueryOrderBy>? GetOrderByCondition() => OrderBy;
    }
}

namespace BelraNo.Database
{
    public class DataServiceQueryContext
    {
        public BelraNo.Dataview.QueryConditionGroup? Condition { get; set; }
        public List<BelraNo.Dataview.QueryOrderBy>? OrderBy { get; set; }
        public int PageNo { get; set; } = 1;
        /// <summary>0 returns every row.</summary>
        public int PageRecCount { get; set; }
        public int TotalRecCount { get; set; }
    }
}
