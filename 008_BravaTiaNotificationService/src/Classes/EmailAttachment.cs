/*
 * Attachment entry holding a display name and a file path string.
 */
namespace BravaTia.NotificationService.Classes;

public class EmailAttachment
{
    public string Name { get; set; }
    public string FilePath { get; set; }
}
