/*
 * User name plus subscription state: a flag and an optional end date, set independently.
 */
using System;

namespace DaldeNex.ServiceContract
{
    public class UserDto
    {
        public string Name { get; set; }
        public DateTime? SubscriptionEndDate { get; set; }
        public bool HasSubscription { get; set; }
    }
}
