namespace Utils.KeyGen
{
    /// <summary>
    /// Данные для проверки регистрации приложения
    /// <para>Application data for registration validation.</para>
    /// </summary>
    public interface IAppReg
    {
        /// <summary>
        /// Получить код продукта
        /// <para>Get the product code.</para>
        /// </summary>
        string ProdCode { get; }

        /// <summary>
        /// Получить наименование
        /// <para>Get the name.</para>
        /// </summary>
        string ProdName { get; }

        /// <summary>
        /// Получить имя файла регистрационных ключей
        /// <para>Get the name of registration keys file.</para>
        /// </summary>
        string KeyFileName { get; }
    }
}
