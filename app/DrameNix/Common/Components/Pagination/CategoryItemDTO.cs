// Stands in for CategoryItemDTO, which no part holds: one button of a CategoryDTO, named by the
// id of its pagination item.
namespace DrameNix.Common.Components.Pagination
{
    public class CategoryItemDTO
    {
        public string Id { get; set; }
    }
}
