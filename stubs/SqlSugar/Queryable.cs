// Stand-in for the SqlSugar ORM (not served by any registry here): queries, joins and the insert,
// update and delete commands, run over the in-memory tables.
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar;

public class SugarQueryable<T>(SqlSugarClient db, List<T> items)
{
    private List<T> _items = items;
    private readonly List<Func<T, object?>> _descendingKeys = [];

    public SugarQueryable<T> Where(Expression<Func<T, bool>> expression)
    {
        _items = _items.Where(expression.Compile()).ToList();
        return this;
    }

    public SugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;

    /// <summary>Each further call adds a secondary key.</summary>
    public SugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression)
    {
        _descendingKeys.Add(expression.Compile());
        return this;
    }

    private List<T> Sorted()
    {
        if (_descendingKeys.Count == 0) return _items;
        var sorted = _items.OrderByDescending(_descendingKeys[0], Comparer<object?>.Default);
        foreach (var key in _descendingKeys.Skip(1)) sorted = sorted.ThenByDescending(key, Comparer<object?>.Default);
        return sorted.ToList();
    }

    public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) => new(db, Sorted().Select(expression.Compile()).ToList());

    public SugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> on) where T2 : class, new()
    {
        var right = db.Queryable<T2>().ToList();
        var match = on.Compile();
        return new(db, _items.SelectMany(a =>
        {
            var found = right.Where(b => match(a, b)).ToList();
            return found.Count > 0 ? found.Select(b => (a, b)) : [(a, new T2())];
        }).ToList());
    }

    public SugarQueryable<T, T2> RightJoin<T2>(Expression<Func<T, T2, bool>> on) where T2 : class, new()
    {
        var right = db.Queryable<T2>().ToList();
        var match = on.Compile();
        return new(db, right.SelectMany(b =>
        {
            var found = _items.Where(a => match(a, b)).ToList();
            return found.Count > 0 ? found.Select(a => (a, b)) : [(Activator.CreateInstance<T>(), b)];
        }).ToList());
    }

    public List<T> ToList() => Sorted().ToList();
    public Task<List<T>> ToListAsync() => Task.FromResult(ToList());
    public T? First() => Sorted().FirstOrDefault();
    public Task<T?> FirstAsync() => Task.FromResult(First());
    public Task<T?> FirstAsync(Expression<Func<T, bool>> expression) => Where(expression).FirstAsync();
    public Task<int> CountAsync() => Task.FromResult(_items.Count);

    /// <summary>Pages from 1; the total counts every match before paging.</summary>
    public List<T> ToPageList(int pageNumber, int pageSize, ref int totalNumber)
    {
        totalNumber = _items.Count;
        return Sorted().Skip((Math.Max(pageNumber, 1) - 1) * pageSize).Take(pageSize).ToList();
    }
}

public class SugarQueryable<T, T2>(SqlSugarClient db, List<(T, T2)> items)
{
    private List<(T, T2)> _items = items;

    public SugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression)
    {
        var match = expression.Compile();
        _items = _items.Where(x => match(x.Item1, x.Item2)).ToList();
        return this;
    }

    public SugarQueryable<T, T2, T3> InnerJoin<T3>(Expression<Func<T, T2, T3, bool>> on) where T3 : class, new()
    {
        var right = db.Queryable<T3>().ToList();
        var match = on.Compile();
        return new((from x in _items from c in right where match(x.Item1, x.Item2, c) select (x.Item1, x.Item2, c)).ToList());
    }

    public List<T> ToList() => _items.Select(x => x.Item1).ToList();
}

public class SugarQueryable<T, T2, T3>(List<(T, T2, T3)> items)
{
    private List<(T, T2, T3)> _items = items;

    public SugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression)
    {
        var match = expression.Compile();
        _items = _items.Where(x => match(x.Item1, x.Item2, x.Item3)).ToList();
        return this;
    }

    public List<T> ToList() => _items.Select(x => x.Item1).ToList();
}

public class InsertableProvider<T>(SqlSugarClient db, List<T> entities) where T : class, new()
{
    /// <summary>Inserts every row and returns the id of the last.</summary>
    public long AutoExecuteReturnRecId() => entities.Aggregate(0L, (_, entity) => db.Insert(entity));
    public Task<long> AutoExecuteReturnRecIdAsync() => Task.FromResult(AutoExecuteReturnRecId());

    public Task<int> ExecuteCommandAsync()
    {
        AutoExecuteReturnRecId();
        return Task.FromResult(entities.Count);
    }
}

public class UpdateableProvider<T>(SqlSugarClient db) where T : class, new()
{
    private readonly List<(PropertyInfo Column, Func<T, object?> Value)> _sets = [];
    private Func<T, bool>? _where;

    private static (PropertyInfo, Func<T, object?>) Set(MemberInfo member, Expression value, ParameterExpression parameter)
    {
        var column = SqlSugarClient.TableOf(typeof(T)).Columns.First(c => c.Name == member.Name);
        var compiled = Expression.Lambda<Func<T, object?>>(Expression.Convert(value, typeof(object)), parameter).Compile();
        return (column, row => SqlSugarClient.ChangeType(compiled(row), column.PropertyType));
    }

    /// <summary>The columns assigned in <c>t => new T { X = ..., Y = ... }</c>.</summary>
    public UpdateableProvider<T> SetColumns(Expression<Func<T, T>> columns)
    {
        var init = (MemberInitExpression)columns.Body;
        _sets.AddRange(init.Bindings.Cast<MemberAssignment>().Select(b => Set(b.Member, b.Expression, columns.Parameters[0])));
        return this;
    }

    /// <summary>One column, written <c>t => t.X == value</c>.</summary>
    public UpdateableProvider<T> SetColumns(Expression<Func<T, bool>> column)
    {
        var equal = (BinaryExpression)column.Body;
        var left = equal.Left;
        while (left is UnaryExpression unary) left = unary.Operand;
        _sets.Add(Set(((MemberExpression)left).Member, equal.Right, column.Parameters[0]));
        return this;
    }

    public UpdateableProvider<T> Where(Expression<Func<T, bool>> expression)
    {
        _where = expression.Compile();
        return this;
    }

    public int ExecuteCommand()
    {
        var where = _where;
        return db.Update(typeof(T), where == null ? null : row => where((T)row), row =>
        {
            var values = _sets.Select(set => (set.Column, Value: set.Value((T)(row is T ? row : SqlSugarClient.Copy(row, typeof(T), SqlSugarClient.TableOf(typeof(T))))))).ToList();
            foreach (var (column, value) in values) column.SetValue(row, value);
        });
    }

    public Task<int> ExecuteCommandAsync() => Task.FromResult(ExecuteCommand());
}

public class DeleteableProvider<T>(SqlSugarClient db) where T : class, new()
{
    private Func<T, bool>? _where;

    public DeleteableProvider<T> Where(Expression<Func<T, bool>> expression)
    {
        _where = expression.Compile();
        return this;
    }

    public int ExecuteCommand()
    {
        var where = _where;
        return db.Delete(typeof(T), where == null ? null : row => where((T)row));
    }
}
