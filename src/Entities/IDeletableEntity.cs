namespace Melrinix.X.Common.Core.Entities;

/// <summary>
/// Entity that can be marked deleted instead of being removed.
/// </summary>
public interface IDeletableEntity<TId> : IEntity<TId>
{
    bool IsDeleted { get; set; }
}
