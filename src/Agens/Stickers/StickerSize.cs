/*
 * The three sticker sizes are 0 to 2; Unity stores this number in serialized fields.
 */
namespace Agens.Stickers
{
    [System.Serializable]
    public enum StickerSize
    {
        Small,
        Medium,
        Large
    }
}
