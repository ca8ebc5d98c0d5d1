/*
 * Describes a message attachment by file name, URL and file type. Create is the only way to build
 * one, and its constructor validates after assigning the fields, so a blank name or URL never
 * yields an instance.
 */
using SeldeLia.DevKit.Contracts.Models;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// A file attached to a message, kept as a reference to the platform's file store.
/// </summary>
public record Attachment : BaseValueObject
{
    private Attachment(string fileName, string fileUrl, FileType fileType)
    {
        FileName = fileName;
        FileUrl = fileUrl;
        FileType = fileType;

        CheckPolicies();
    }

    public string FileName { get; private set; }
    public string FileUrl { get; private set; }
    public FileType FileType { get; private set; }

    public static Attachment Create(string fileName, string fileUrl, FileType fileType) => new(fileName, fileUrl, fileType);

    /// <summary>
    /// The file name is checked before the URL, so when both are blank only FileNameIsRequired is
    /// thrown. FileType is not checked.
    /// </summary>
    protected override void CheckPolicies()
    {
        if (FileName.IsNullOrEmptyOrWhiteSpace())
            throw ChatExceptions.FileNameIsRequired();
        if (FileUrl.IsNullOrEmptyOrWhiteSpace())
            throw ChatExceptions.FileUrlIsRequired();
    }
}
