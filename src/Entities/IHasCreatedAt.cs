namespace Melrinix.X.Common.Core.Entities;

/// <summary>
/// Entity that records when it was created.
/// </summary>
public interface IHasCreatedAt
{
    DateTimeOffset CreatedAt { get; }
}
