namespace ZentaTor.Controllers
{
    // The body of an API answer that carries one message.
    public class b<T>
    {
        public b(T message)
        {
            this.message = message;
        }

        public T message { get; }
    }
}
