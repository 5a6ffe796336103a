/*
 * Pairs one page of Data items with a Total count.
 */
namespace BravaTia.Shared.Models.Pagination;

public class PaginatedResponse<T>
{
    public List<T> Data { get; set; }

    public int Total { get; set; }
}
