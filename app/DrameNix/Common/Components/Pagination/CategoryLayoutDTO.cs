// Stands in for CategoryLayoutDTO, which no part holds: the user's category layout as the server
// returns it, the named categories and the default one.
using System.Collections.Generic;

namespace DrameNix.Common.Components.Pagination
{
    public class CategoryLayoutDTO
    {
        public List<CategoryDTO> Categories { get; set; } = new List<CategoryDTO>();

        public CategoryDTO DefaultCategory { get; set; }
    }
}
