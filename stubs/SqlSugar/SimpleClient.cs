// Stand-in for the SqlSugar ORM (not served by any registry here): the repository base that services derive from.
using System.Linq.Expressions;

namespace SqlSugar;

public interface ISimpleClient<T> where T : class, new()
{
    ISqlSugarClient Context { get; set; }
    T? GetFirst(Expression<Func<T, bool>> whereExpression);
    Task<T?> GetFirstAsync(Expression<Func<T, bool>> whereExpression);
    bool Update(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression);
    InsertableProvider<T> AsInsertable(T insertObj);
}

public class SimpleClient<T> : ISimpleClient<T> where T : class, new()
{
    public SimpleClient()
    {
    }

    public SimpleClient(ISqlSugarClient context)
    {
        Context = context;
    }

    public ISqlSugarClient Context { get; set; } = null!;

    public T? GetFirst(Expression<Func<T, bool>> whereExpression) => Context.Queryable<T>().Where(whereExpression).First();

    public Task<T?> GetFirstAsync(Expression<Func<T, bool>> whereExpression) => Context.Queryable<T>().FirstAsync(whereExpression);

    public bool Update(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression) =>
        Context.Updateable(columns).Where(whereExpression).ExecuteCommand() > 0;

    public InsertableProvider<T> AsInsertable(T insertObj) => Context.Insertable(insertObj);
}
