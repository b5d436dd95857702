namespace ZENRITIX.Data.Services
{
    public interface ICustomStageHost
    {
        /// <summary>
        /// Определяет, представляет ли объект к визуализации собственную кастомную сцену.
        /// </summary>
        bool HasCustomStage();
    }
}
