/*
 * Content states; InProgress is 0, so a default value reads as InProgress.
 */
namespace DravaRel.Models.Entities.Berichten
{
    public enum BijlageContentStatus
    {
        InProgress,
        Failed,
        Available
    }
}
