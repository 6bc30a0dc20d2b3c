/*
 * Channels 0 to 5 in order; Max is 5, one past EftOpenDeck.
 */
namespace GameDll
{
    public enum ESoundPlayChannel
    {
        None,
        Guide,
        BG,
        CardVoice,
        EftOpenDeck,
        Max
    }
}
