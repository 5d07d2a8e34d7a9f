namespace Melrinix.X.Common.Core.DTOs.Requests;

/// <summary>
/// Request that the services check before using it.
/// </summary>
public interface IValidatable
{
    bool IsValid();
}
