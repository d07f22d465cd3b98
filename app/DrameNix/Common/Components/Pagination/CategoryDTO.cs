// Stands in for CategoryDTO, which no part holds: a named button category of the older layout,
// read from the server and kept as JSON in the application settings, that the pagination
// migrates to pages.
using System.Collections.Generic;

namespace DrameNix.Common.Components.Pagination
{
    public class CategoryDTO
    {
        public string Name { get; set; }

        public List<CategoryItemDTO> CachedItems { get; set; } = new List<CategoryItemDTO>();
    }
}
