/*
 * Capture adds no members; it carries only the Id and dates of ModelBase.
 */
namespace WelvaDex.Data.Models
{
    public class Capture : ModelBase
    {
    }
}
