/*
 * Lists machine-learning answer states with explicit integer values from 0 to 3.
 */
namespace BravaTia.ApiModels.MachineLearning
{
    public enum MachineLearningResponseStatus
    {
        NO_MODEL = 0,
        NO = 1,
        YES = 2,
        ERROR = 3,
    }
}
