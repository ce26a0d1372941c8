/*
 * Declares an internal class with no members.
 */
namespace Zentefen.AspNetCore.Authentication.EOffice
{
    internal class EOfficePropertyNames
    {
    }
}
