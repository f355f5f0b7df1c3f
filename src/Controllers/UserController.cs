/*
 * Signed-in users read and change their own profile, notifications, messages, ratings and
 * favorites through UserRepository, keyed by User.Identity.Name, which registration sets to the
 * account email. Reading ratings takes any email from the query instead, and listing or deleting
 * users also needs the Admin role.
 */
using System.Collections.Generic;
using System.Web.Http;
using AukcniSystemAPI.Models;
using AukcniSystemAPI.Repository;

namespace AukcniSystemAPI.Controllers
{
    [Authorize]
    [RoutePrefix("api/User")]
    public class UserController : ApiController
    {
        private UserRepository userRepository = new UserRepository();

        [Route("Data")]
        public UserData GetData() => userRepository.GetUserData(User.Identity.Name);

        [Route("Notification")]
        public List<Notification> GetNotification() => userRepository.GetUserNotification(User.Identity.Name);

        [Route("NewNotification")]
        public int GetNewNotification() => userRepository.GetNewNotification(User.Identity.Name);

        [Route("ReadNotification")]
        public IHttpActionResult PostReadNotification()
        {
            userRepository.SetReadNotification(User.Identity.Name);
            return Ok();
        }

        [Route("Messages")]
        public List<Message> GetMessages() => userRepository.GetUserMessages(User.Identity.Name);

        /// <summary>
        /// This action and GetScore share the Score route; Web API picks between them by the Post
        /// or Get prefix of the method name.
        /// </summary>
        [Route("Score")]
        public IHttpActionResult PostScore(ScoreModel scoreModel)
        {
            userRepository.SaveUserScore(scoreModel, User.Identity.Name);
            return Ok();
        }

        [Route("Score")]
        public ICollection<Score> GetScore(string email) => userRepository.GetUserScore(email);

        [Authorize(Roles = "Admin")]
        [Route("")]
        public List<UserData> Get() => userRepository.GetUsers();

        /// <summary>
        /// The int constraint lets only whole-number segments reach this action; any other segment
        /// finds no route.
        /// </summary>
        [Authorize(Roles = "Admin")]
        [Route("{id:int}")]
        public IHttpActionResult Delete(int id)
        {
            userRepository.UserDelete(id);
            return Ok();
        }

        [Route("Favorite/{id:int}")]
        public IHttpActionResult PostFavorite(int id)
        {
            userRepository.SetFavoriteProduct(id, User.Identity.Name);
            return Ok();
        }
    }
}
