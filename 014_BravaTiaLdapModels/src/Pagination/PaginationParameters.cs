/*
 * Keeps the page number at 1 or above and the page size within a fixed set, and can step the page
 * number back until it fits a given item count.
 */
using System.Linq;

namespace BravaTia.Ldap.Models.Pagination
{
  public class PaginationParameters
  {
    const int _maxPageSize = 250;

    private readonly int[] _allowedPageSizes = {25, 50, 100, 250};

    private int _pageSize = 25, _pageNumber = 1;

    public int PageNumber
    {
      get => _pageNumber;
      // A value below 1 is ignored and the previous page number is kept.
      set => _pageNumber = value < 1 ? _pageNumber : value;
    }

    public int PageSize
    {
      get => _pageSize;
      // Sizes above 250 clamp to 250, and any other size not in the list, such as 30 or 0, falls
      // back to 25.
      set => _pageSize = value > _maxPageSize ? _maxPageSize : (_allowedPageSizes.Contains(value) ? value : _allowedPageSizes[0]);
    }

    public static void CalculateCurrentPage(PaginationParameters parameters, int itemCount)
    {
      int offset;
      // Steps back one page while the page's first offset is past the end. With 60 items at size
      // 25, page 5 (offset 100) and page 4 (offset 75) are too far, so it stops at page 3. With 0
      // items it stops at page 1.
      while ((offset = (parameters.PageNumber - 1) * parameters.PageSize) >= itemCount && offset > 0)
        parameters.PageNumber -= 1;
    }
  }
}
