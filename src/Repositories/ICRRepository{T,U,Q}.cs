/*
 * Declares a repository contract that joins the read and create contracts and adds synchronous and
 * asynchronous commit methods returning an int.
 */
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRRepository<T, U, Q> :
    IRRepository<T, U, Q>, ICRepository<T, U> where Q : GetQuery<T, U> where T : IEntity<U>
{
    int SaveChanges();

    Task<int> SaveChangesAsync();
}
