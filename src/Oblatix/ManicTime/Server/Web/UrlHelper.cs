using Microsoft.AspNetCore.Http;

namespace Oblatix.ManicTime.Server.Web;

public class UrlHelper
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public UrlHelper(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// The current request's scheme, host and path base, followed by the path.
    /// </summary>
    public string GetAbsoluteUrl(string path)
    {
        var request = _httpContextAccessor.HttpContext!.Request;
        return $"{request.Scheme}://{request.Host}{request.PathBase}{path}";
    }
}
