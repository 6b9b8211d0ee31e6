/*
 * Lists the comparison operators a view-model filter can use.
 */
namespace SV.SharedMain.DTO.Models.ViewModel
{
    public enum FilterOperationnType
    {
        eq, // =
        ne, // <>
        gt, // >
        ge, // >=
        lt, // <
        le, // <=
        startswith
    }

}
