/*
 * Lists the two sort directions, descending and ascending.
 */
namespace SV.SharedMain.DTO.Models.ViewModel
{
    public enum SortDirectionType
    {
        DESC,
        ASC
    }

}
