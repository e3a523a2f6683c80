// Stand-in for the BelraNo framework (not served by any registry here): the dataview data service and
// the generic dataview controllers.
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using BelraNo.Database;
using BelraNo.FriendlyException;
using BelraNo.UnifyResult;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;

namespace BelraNo.Dataview;

/// <summary>Reads and saves the rows of a dataview: joins, conditions, order, paging, navigations.</summary>
public class DataService<T> where T : class, new()
{
    private static readonly JsonSerializerOptions WebJson = new(JsonSerializerDefaults.Web);

    private static SqlSugarClient Db => (SqlSugarClient)MkApp.GetRequiredService<ISqlSugarClient>();

    private static PropertyInfo Property(string name) =>
        typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) ?? throw Oops.Oh($"未知字段: {name}");

    private static object? Value(object row, string name) => row.GetType().GetProperty(name)!.GetValue(row);

    private static void SetValue(object row, string name, object? value)
    {
        var property = row.GetType().GetProperty(name)!;
        property.SetValue(row, SqlSugarClient.ChangeType(value, property.PropertyType));
    }

    /// <summary>The text a value is compared by: enums as numbers, numbers and dates invariant.</summary>
    private static string? Text(object? value) => value switch
    {
        null => null,
        Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    };

    private static bool Matches(string? text, string op, string? value) => op.ToLowerInvariant() switch
    {
        "eq" => string.Equals(text, value, StringComparison.OrdinalIgnoreCase),
        "like" => text != null && text.Contains(value ?? "", StringComparison.OrdinalIgnoreCase),
        "in" => (value?.Split(',') ?? []).Contains(text, StringComparer.OrdinalIgnoreCase),
        "notin" => !(value?.Split(',') ?? []).Contains(text, StringComparer.OrdinalIgnoreCase),
        _ => throw Oops.Oh($"不支持的查询条件: {op}"),
    };

    private static Type ElementType(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : type;

    /// <summary>The rows with their [LeftJoin] tables' [JoinColumn]s filled.</summary>
    private static List<T> Load(SqlSugarClient db)
    {
        var rows = db.Read(typeof(T)).Cast<T>().ToList();
        foreach (var join in typeof(T).GetCustomAttributes<LeftJoinAttribute>())
        {
            var sides = join.Expr.Split("==").Select(side => side.Trim().Split('.')).ToArray();
            var joinKey = sides.First(side => side[0] == join.Alias)[1];
            var mainKey = Property(sides.First(side => side[0] != join.Alias)[1]);
            var joined = db.Read(join.JoinType);
            var columns = typeof(T).GetProperties().Where(p => p.GetCustomAttribute<JoinColumnAttribute>()?.Alias == join.Alias).ToList();
            foreach (var row in rows)
            {
                var key = Text(mainKey.GetValue(row));
                var match = key == null ? null : joined.FirstOrDefault(j => Text(Value(j, joinKey)) == key);
                if (match == null) continue;
                foreach (var column in columns)
                {
                    column.SetValue(row, SqlSugarClient.ChangeType(Value(match, column.GetCustomAttribute<JoinColumnAttribute>()!.Name), column.PropertyType));
                }
            }
        }
        return rows;
    }

    /// <summary>Fills the [Navigate] properties of a row.</summary>
    private static void LoadNavigations(SqlSugarClient db, T row)
    {
        var id = Text(Value(row, "Id"));
        foreach (var property in typeof(T).GetProperties())
        {
            if (property.GetCustomAttribute<NavigateAttribute>() is not { } navigate) continue;
            var element = ElementType(property.PropertyType);
            IEnumerable<object> targets;
            if (navigate.MappingType is { } mapping)
            {
                var ids = db.Read(mapping).Where(link => Text(Value(link, navigate.Name)) == id).Select(link => Text(Value(link, navigate.MappingBId!))).ToHashSet();
                targets = db.Read(element).Where(target => ids.Contains(Text(Value(target, "Id"))));
            }
            else if (navigate.NavigateType == NavigateType.OneToMany)
            {
                targets = db.Read(element).Where(child => Text(Value(child, navigate.Name)) == id);
            }
            else
            {
                var key = Text(property.DeclaringType!.GetProperty(navigate.Name)!.GetValue(row));
                targets = db.Read(element).Where(target => Text(Value(target, "Id")) == key);
            }
            if (element == property.PropertyType)
            {
                property.SetValue(row, targets.FirstOrDefault());
                continue;
            }
            var list = (IList)Activator.CreateInstance(property.PropertyType)!;
            foreach (var target in targets) list.Add(target);
            property.SetValue(row, list);
        }
    }

    /// <summary>Filters, orders and pages the rows, and sets <see cref="DataServiceQueryContext.TotalRecCount"/>.</summary>
    public List<T> SelectList(DataServiceQueryContext context)
    {
        var db = Db;
        IEnumerable<T> rows = Load(db);
        foreach (var condition in context.Condition?.Items ?? [])
        {
            var property = Property(condition.Field);
            rows = rows.Where(row => Matches(Text(property.GetValue(row)), condition.Op, condition.Value)).ToList();
        }
        IOrderedEnumerable<T>? ordered = null;
        foreach (var order in context.OrderBy ?? [])
        {
            var property = Property(order.Field);
            object? Key(T row) => property.GetValue(row);
            ordered = (ordered, order.Desc) switch
            {
                (null, false) => rows.OrderBy(Key, Comparer<object?>.Default),
                (null, true) => rows.OrderByDescending(Key, Comparer<object?>.Default),
                (_, false) => ordered.ThenBy(Key, Comparer<object?>.Default),
                (_, true) => ordered.ThenByDescending(Key, Comparer<object?>.Default),
            };
        }
        var list = (ordered ?? rows).ToList();
        context.TotalRecCount = list.Count;
        if (context.PageRecCount > 0)
        {
            list = list.Skip((Math.Max(context.PageNo, 1) - 1) * context.PageRecCount).Take(context.PageRecCount).ToList();
        }
        foreach (var row in list) LoadNavigations(db, row);
        foreach (var name in typeof(T).GetCustomAttribute<QueryIgnoresAttribute>()?.Names ?? [])
        {
            var property = Property(name);
            foreach (var row in list) property.SetValue(row, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
        }
        return list;
    }

    public T? GetDetailMainRecId(string recId)
    {
        var db = Db;
        var row = Load(db).FirstOrDefault(r => Text(Value(r, "Id")) == recId);
        if (row != null) LoadNavigations(db, row);
        return row;
    }

    /// <summary>Updates the given columns of the row with the given Id, else inserts; returns the Id.</summary>
    public long SaveData(Dictionary<string, object?> data) => Save(data, false);

    internal long AddData(Dictionary<string, object?> data) => Save(data, true);

    private static long Save(Dictionary<string, object?> data, bool insert)
    {
        var db = Db;
        var table = SqlSugarClient.TableOf(typeof(T));
        var values = data.Select(item => (Property: typeof(T).GetProperty(item.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase), item.Value))
            .Where(item => item.Property != null)
            .ToDictionary(item => item.Property!, item => ConvertTo(item.Value, item.Property!.PropertyType));
        var columns = values.Where(v => v.Key.Name != "Id" && table.Columns.Any(c => c.Name == v.Key.Name)).ToList();
        var id = insert ? 0 : values.FirstOrDefault(v => v.Key.Name == "Id").Value as long? ?? 0;
        db.Ado.BeginTran();
        try
        {
            var updated = id != 0 && db.Update(typeof(T), row => (long)Value(row, "Id")! == id, row =>
            {
                foreach (var (property, value) in columns) SetValue(row, property.Name, value);
            }) > 0;
            if (!updated)
            {
                var entity = new T();
                foreach (var (property, value) in columns) property.SetValue(entity, value);
                id = db.Insert(entity);
            }
            foreach (var (property, value) in values.Where(v => v.Value is IEnumerable && v.Key.GetCustomAttribute<CascadeSaveAttribute>() != null))
            {
                ReplaceNavigation(db, property.GetCustomAttribute<NavigateAttribute>()!, ElementType(property.PropertyType), id, (IEnumerable)value!);
            }
            db.Ado.CommitTran();
            return id;
        }
        catch
        {
            db.Ado.RollbackTran();
            throw;
        }
    }

    /// <summary>Replaces a saved row's links (many-to-many) or children (one-to-many) with the given ones.</summary>
    private static void ReplaceNavigation(SqlSugarClient db, NavigateAttribute navigate, Type element, long id, IEnumerable items)
    {
        var owner = id.ToString(CultureInfo.InvariantCulture);
        if (navigate.MappingType is { } mapping)
        {
            db.Delete(mapping, link => Text(Value(link, navigate.Name)) == owner);
            foreach (var item in items)
            {
                var link = Activator.CreateInstance(mapping)!;
                SetValue(link, navigate.Name, id);
                SetValue(link, navigate.MappingBId!, Value(item, "Id"));
                db.Insert(link);
            }
        }
        else if (navigate.NavigateType == NavigateType.OneToMany)
        {
            db.Delete(element, child => Text(Value(child, navigate.Name)) == owner);
            foreach (var item in items)
            {
                SetValue(item, navigate.Name, id);
                db.Insert(item);
            }
        }
    }

    /// <summary>A value from a request body (or from code) as the property's type.</summary>
    private static object? ConvertTo(object? value, Type type) => value switch
    {
        null => null,
        JsonElement json => json.Deserialize(type, WebJson),
        _ when type.IsInstanceOfType(value) => value,
        _ => JsonSerializer.Deserialize(JsonSerializer.Serialize(value, WebJson), type, WebJson),
    };

    /// <summary>Every matching row as CSV, headed by the [DataviewColumn] titles.</summary>
    internal byte[] Export(DataServiceQueryContext context)
    {
        context.PageRecCount = 0;
        var rows = SelectList(context);
        var columns = typeof(T).GetCustomAttributes<DataviewColumnAttribute>().Select(a => (Property: Property(a.Name!), Title: a.Title ?? a.Name!, a.Order))
            .Concat(typeof(T).GetProperties().Where(p => p.GetCustomAttribute<DataviewColumnAttribute>() != null).Select(p =>
                (Property: p, Title: p.GetCustomAttribute<DataviewColumnAttribute>()!.Title ?? p.GetCustomAttribute<DisplayAttribute>()?.Name ?? p.Name, p.GetCustomAttribute<DataviewColumnAttribute>()!.Order)))
            .OrderBy(c => c.Order).ToList();
        if (columns.Count == 0)
        {
            columns = SqlSugarClient.TableOf(typeof(T)).Columns.Select(p => (Property: Property(p.Name), Title: p.GetCustomAttribute<DisplayAttribute>()?.Name ?? p.Name, 0)).ToList();
        }
        static string Cell(string? text) => text != null && text.IndexOfAny([',', '"', '\n', '\r']) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text ?? "";
        var csv = new StringBuilder();
        csv.AppendLine(string.Join(",", columns.Select(c => Cell(c.Title))));
        foreach (var row in rows)
        {
            csv.AppendLine(string.Join(",", columns.Select(c => c.Property.GetValue(row) is { } value && value is not string && !value.GetType().IsValueType
                ? Cell(JsonSerializer.Serialize(value, WebJson))
                : Cell(Text(c.Property.GetValue(row))))));
        }
        return Encoding.UTF8.GetBytes(csv.ToString());
    }
}

/// <summary>The generic actions of a dataview; a controller's [NotAllowAccessAction] removes some.</summary>
public abstract class DataviewApiController<T> : ControllerBase where T : class, new()
{
    protected DataService<T> DataService { get; } = new();

    private static DataServiceQueryContext QueryContext(QueryPageListVo query) => new()
    {
        Condition = query.GetQueryCondition(),
        OrderBy = query.GetOrderByCondition(),
        PageNo = query.PageNum,
        PageRecCount = query.PageRecCount,
    };

    [HttpPost]
    public virtual RESTfulResult<List<T>> TurnPageList(QueryPageListVo query)
    {
        var context = QueryContext(query);
        var data = DataService.SelectList(context);
        return new RESTfulResult<List<T>> { Code = 200, Data = data, TotalRecCount = context.TotalRecCount };
    }

    /// <summary>Every matching row, unpaged.</summary>
    [HttpPost]
    public virtual List<T> Query(QueryPageListVo query)
    {
        var context = QueryContext(query);
        context.PageRecCount = 0;
        return DataService.SelectList(context);
    }

    [HttpPost]
    public virtual long Add(Dictionary<string, object?> data) => DataService.AddData(data);

    [HttpPost]
    public virtual long Save(Dictionary<string, object?> data) => DataService.SaveData(data);

    [HttpPost]
    public virtual List<long> BatchSaveData(List<Dictionary<string, object?>> data) => data.Select(DataService.SaveData).ToList();

    [HttpGet("get-edit-data-by-rec-id/{recId}")]
    public virtual T? GetEditDataByRecId(string recId) => DataService.GetDetailMainRecId(recId);

    [HttpGet("get-detail-main-rec-id/{recId}")]
    public virtual T? GetDetailMainRecId(string recId) => DataService.GetDetailMainRecId(recId);

    [HttpPost]
    public virtual FileContentResult Export(QueryPageListVo query) =>
        File(DataService.Export(QueryContext(query)), "text/csv", (typeof(T).GetCustomAttribute<DataviewAttribute>()?.Title ?? typeof(T).Name) + ".csv");
}

public record DataviewTreeNode(string Label, long Value, string Icon, List<DataviewTreeNode> Children);

/// <summary>The controller a [DataviewTree] class gets: the generic actions and the tree, for signed-in callers.</summary>
[Authorize]
public class DataviewTreeApiController<T> : DataviewApiController<T> where T : class, IDataviewTree<T>, new()
{
    /// <summary>Every row, nested under its parent (by the tree's ParentIdFieldName) into Children.</summary>
    [HttpGet]
    public virtual List<DataviewTreeNode> Tree()
    {
        var parentId = typeof(T).GetProperty(typeof(T).GetCustomAttribute<DataviewTreeAttribute>()!.ParentIdFieldName)!;
        var children = typeof(T).GetProperty("Children")!;
        var rows = DataService.SelectList(new DataServiceQueryContext());
        foreach (var row in rows) children.SetValue(row, new List<T>());
        var byId = rows.ToDictionary(row => row.GetValue());
        var roots = new List<T>();
        foreach (var row in rows)
        {
            if (parentId.GetValue(row) is { } pid && byId.TryGetValue(Convert.ToInt64(pid), out var parent) && parent != row) parent.GetChildren().Add(row);
            else roots.Add(row);
        }
        static DataviewTreeNode Node(T row) => new(row.GetLabel(), row.GetValue(), row.GetIcon(), row.GetChildren().Select(Node).ToList());
        return roots.Select(Node).ToList();
    }
}
