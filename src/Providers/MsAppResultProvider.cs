/*
 * Empty result provider; UnifyModel sets RESTfulResult<> as its result model.
 */
using BelraNo.RequestExtensions.Logging;
using BelraNo.UnifyResult;


namespace BelraNo.Ms.Providers
{
    [UnifyModel(typeof(RESTfulResult<>))]
    public class MsAppResultProvider : RESTfulResultProvider
    {
    }
}
