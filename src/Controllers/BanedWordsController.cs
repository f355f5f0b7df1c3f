/*
 * Passes the text query value of a signed-in request to ShareRepository.TestbanedWords and returns
 * its list.
 */
using System.Collections.Generic;
using System.Web.Http;
using AukcniSystemAPI.Repository;

namespace AukcniSystemAPI.Controllers
{
    [Authorize]
    public class BanedWordsController : ApiController
    {
        [Route("api/BanedWords")]
        public List<string> Get(string text) => ShareRepository.TestbanedWords(text);
    }
}
