/*
 * A SaladTask with no callback that fails itself once the gameTime values passed to Update add up
 * to more than 60.
 */
namespace Salad.Advertising
{
    public class LoadAdTask : SaladTask
    {
        private float _timeToLive = 60.0f;

        public LoadAdTask() : base(null)
        {
        }

        public void Update(float gameTime)
        {
            _timeToLive -= gameTime;
            if (_timeToLive < 0.0f)
            {
                Finish(false);
            }
        }
    }
}
