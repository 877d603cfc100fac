using ControlCard;
using GoogolTech_GTS;
using Xunit;

namespace GoogolTech_GTS_Tests
{
    public class ClsGoogol_GTSTests
    {
        const short CARD = 0;
        ClsMoveCard card = new ClsGoogol_GTS();

        [Fact]
        public void OpenCard_ThenCloseCard()
        {
            Assert.Equal(0, card.OpenCard(CARD, 4));
            card.CloseCard(CARD);
            Assert.NotEqual(0, card.Axis_On(CARD, 1));
        }
    }
}
