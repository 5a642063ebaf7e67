// Stand-in for the business-card recognizer, which no served package provides.
// A recognized image becomes a new card whose front picture is a copy of that image; no fields are read from it.
using System.IO;
using WSBKernel;
using WSBSystem;

namespace WSBRecognizer
{
    public static class Recognizer
    {
        public static WSCard Recognize(XRecogParam param)
        {
            WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD, param.CateID, param.LabelID, CARD_STATUS.CS_EDIT, CARD_SIDE_TYPE.CST_FRONT, CARD_CREATE_TYPE.CCT_SCANNED);
            aCard.FrontRecogCharSet = param.FrontCharset;
            aCard.UpdateImage(File.ReadAllBytes(param.FrontFile), WSCard.CardImageType.CARD_FRONT_IMAGE);
            return aCard;
        }
    }
}
