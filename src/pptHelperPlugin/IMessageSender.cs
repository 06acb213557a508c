/*
 * Contract for sending a command either as a JSON object or as raw text.
 */
using Newtonsoft.Json.Linq;

namespace pptHelperPlugin
{
    public interface IMessageSender
    {
        void sendCommand(JObject command);

        void sendCommand(string command);
    }
}
