/*
 * Declares three multipart kinds. The default value zero is Container, not None, so an unassigned
 * field reads as Container.
 */
namespace Meldator.Bim2.Common.Models.ProductModel
{
    public enum MultiPartType
    {
        Container,
        Assembly,
        None
    }
}
