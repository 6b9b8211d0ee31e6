/*
 * Carries list paging, sorting and filtering, flattens them to a "$Name=value" query string, and
 * pairs a page of items with a total size in the response.
 */
using System.Collections.Generic;
using System.Linq;

namespace SV.SharedMain.DTO.Models.ViewModel
{
    public class ListadoParameters
    {
        public int PageSize { get; set; } = 15;
        public int StartIndex { get; set; }
        public List<ListadoOrderItem> SortBy { get; set; }

        public List<ListadoFiltro> Filter { get; set; }
        private int _pageSize = 15;

        public override string ToString()
        {
            // With nothing to sort or filter, PageSize 15 and StartIndex 30 give
            // "$PageSize=15&$StartIndex=30".
            string result = $"$PageSize={PageSize}&$StartIndex={StartIndex}";
            if (SortBy != null && SortBy.Count > 0)
            {
                // Items are joined with commas, and an item with an empty Field renders as "", so
                // the list can hold empty segments such as "a X,,b Y".
                string sortBy = string.Join(",", SortBy.Select(s => s.ToString()).ToArray());
                result += "&$SortBy="+sortBy;
            }
            if(Filter != null && Filter.Count > 0)
            {
                string filter = string.Join(",", Filter.Select(f => f.ToString()).ToArray());
                result += "&$Filter=" + filter;
            }

            return result;
        }
    }

    public class ListadoFiltro
    {
        /// <summary>
        /// Campo sobre el que se aplicará el filtro
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Valor que tiene que contener el campo
        /// </summary>
        public string FieldValue { get; set; }
        public FilterOperationnType Operation { get; set; }
        public override string ToString()
        {
            // Returns an empty string unless both Field and FieldValue are non-empty, and
            // Operation then appears by its enum name.
            if (!string.IsNullOrEmpty(Field) && !string.IsNullOrEmpty(FieldValue))
            {
                return $"{Field} {Operation} {FieldValue}";
            }
            else
                return "";
        }
    }

    public class ListadoOrderItem
    {
        public string Field { get; set; }
        public SortDirectionType Direction { get; set; }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Field))
            {
                // Renders as "Field Direction", with the enum name as text, or as "" when Field is
                // empty.
                return $"{Field} {Direction}";
            }
            else
                return "";
        }
    }

    public class ListadoResponse<T>
    {
        public List<T> Items { get; set; }

        public int TotalSize { get; set; }
    }
}
