namespace Melrinix.X.Common.Core.Entities;

/// <summary>
/// Marks a type as an entity, whatever its key type.
/// </summary>
public interface IEntity
{
}

/// <summary>
/// Entity identified by a key of type TId.
/// </summary>
public interface IEntity<TId> : IEntity
{
    TId Id { get; }
}
