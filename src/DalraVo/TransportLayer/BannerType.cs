/*
 * Banner sizes, width by height as named; CreateBanner defaults to Size320x50.
 */
namespace DalraVo.TransportLayer
{
    public enum BannerType
    {
        Size320x50,
        Size300x250,
        Size728x90
    }
}
