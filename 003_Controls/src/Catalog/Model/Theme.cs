/*
 * Declares Theme as a Content subclass that adds no members of its own.
 */
namespace Catalog.Model
{
    public class Theme : Content
    {} 
}
