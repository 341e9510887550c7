using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Builds the settings menu controls, applies saved display, frame-rate and volume choices on
/// Start, and saves each change to PlayerPrefs at once.
/// </summary>
public class GameSettings : MonoBehaviour
{
    [Header("Audio Settings")]
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private string musicVolumeParameter = "MusicVolume";
    [SerializeField] private string sfxVolumeParameter = "SFXVolume";

    [Header("UI Elements (Drag & Drop here!)")]
    [SerializeField] private TMP_Dropdown resolutionDropdown; // Перетащите сюда объект Resolution_Dropdown
    [SerializeField] private TMP_Dropdown fpsDropdown;        // Перетащите сюда объект Fps_Dropdown
    [SerializeField] private Toggle fullscreenToggle;         // Перетащите сюда объект Toggle
    [SerializeField] private Slider musicSlider;              // Перетащите сюда ползунок музыки
    [SerializeField] private Slider sfxSlider;                // Перетащите сюда ползунок звуков

    /// <summary>
    /// The saved resolution index points into this filtered list, so changing the filter changes
    /// which resolution a saved index means.
    /// </summary>
    private Resolution[] filteredResolutions;
    private List<int> fpsOptions = new List<int> { 30, 60, 120, 144, 240, 0 }; // 0 = Без лимита (Uncapped)

    private void Start()
    {
        SetupResolutionDropdown();
        SetupFpsDropdown();
        LoadSettings();
    }

    // === 1. ЛОГИКА ОБВЯЗКИ ПАНЕЛИ РАЗРЕШЕНИЙ ===
    private void SetupResolutionDropdown()
    {
        if (resolutionDropdown == null) return;

        // Получаем все доступные системные разрешения монитора
        Resolution[] allResolutions = Screen.resolutions;

        // Создаем список разрешений, отфильтрованный по текущей частоте обновления
        List<string> options = new List<string>();
        List<Resolution> uniqueResolutions = new List<Resolution>();

        int currentResolutionIndex = 0;
        // Only modes at the current refresh rate are listed, which avoids duplicate sizes at other
        // rates.
        double currentRefreshRate = Screen.currentResolution.refreshRateRatio.value;

        for (int i = 0; i < allResolutions.Length; i++)
        {
            // Фильтруем строго под текущую герцовку монитора
            if (Mathf.Approximately((float)allResolutions[i].refreshRateRatio.value, (float)currentRefreshRate))
            {
                uniqueResolutions.Add(allResolutions[i]);
                string resolutionOption = allResolutions[i].width + " x " + allResolutions[i].height;
                options.Add(resolutionOption);

                // Если перебираемое разрешение совпадает с текущим монитором — запоминаем индекс
                if (allResolutions[i].width == Screen.currentResolution.width &&
                    allResolutions[i].height == Screen.currentResolution.height)
                {
                    // Defaults to the entry matching the current screen size; if none matches, it
                    // stays at 0.
                    currentResolutionIndex = uniqueResolutions.Count - 1;
                }
            }
        }

        filteredResolutions = uniqueResolutions.ToArray();

        resolutionDropdown.ClearOptions();
        resolutionDropdown.AddOptions(options);

        // Загружаем сохраненное пользователем разрешение, если оно есть
        int savedResIndex = PlayerPrefs.GetInt("ResolutionIndex", currentResolutionIndex);
        // Setting the value here can raise the dropdown's change event, and through it
        // SetResolution.
        resolutionDropdown.value = savedResIndex;
        resolutionDropdown.RefreshShownValue();
    }

    // ЭТУ ФУНКЦИЮ ВЫ ПРИВЯЗЫВАЕТЕ В ИНСПЕКТОРЕ В СОБЫТИИ "On Value Changed" ДЛЯ ВЫПАДАЮЩЕГО СПИСКА
    public void SetResolution(int resolutionIndex)
    {
        // Out-of-range indexes are ignored, such as a saved index from a monitor with more modes;
        // negative indexes are not checked.
        if (filteredResolutions == null || resolutionIndex >= filteredResolutions.Length) return;

        Resolution resolution = filteredResolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);

        PlayerPrefs.SetInt("ResolutionIndex", resolutionIndex);
        PlayerPrefs.Save();
    }

    // === 2. ЛОГИКА ОБВЯЗКИ ГАЛОЧКИ ВЕСЬЭКРАН ===
    // ЭТУ ФУНКЦИЮ ВЫ ПРИВЯЗЫВАЕТЕ В ИНСПЕКТОРЕ В СОБЫТИИ "On Value Changed" ДЛЯ ТОГГЛА
    public void SetFullscreen(bool isFullscreen)
    {
        // Saves the requested value even if the platform refuses the mode change.
        Screen.fullScreen = isFullscreen;

        PlayerPrefs.SetInt("Fullscreen", isFullscreen ? 1 : 0);
        PlayerPrefs.Save();

        // Синхронизируем галочку тумблера, если режим принудительно отменился
        if (fullscreenToggle != null && fullscreenToggle.isOn != isFullscreen)
        {
            // Updates the toggle without raising its event, which would otherwise call this method
            // again.
            fullscreenToggle.SetIsOnWithoutNotify(isFullscreen);
        }
    }

    // === 3. ЛОГИКА ОБВЯЗКИ ПАНЕЛИ FPS ===
    private void SetupFpsDropdown()
    {
        if (fpsDropdown == null) return;

        fpsDropdown.ClearOptions();

        List<string> options = new List<string>();
        foreach (int fps in fpsOptions)
        {
            options.Add(fps == 0 ? "Uncapped" : fps.ToString() + " FPS");
        }

        fpsDropdown.AddOptions(options);

        // The default index 1 is 60 FPS in fpsOptions; reordering that list changes what saved
        // indexes mean.
        int savedFpsIndex = PlayerPrefs.GetInt("FpsIndex", 1); // По умолчанию 60 FPS (индекс 1)
        fpsDropdown.value = savedFpsIndex;
        fpsDropdown.RefreshShownValue();
    }

    // ЭТУ ФУНКЦИЮ ВЫ ПРИВЯЗЫВАЕТЕ В ИНСПЕКТОРЕ В СОБЫТИИ "On Value Changed" ДЛЯ FPS DROPDOWN
    public void SetFpsLimit(int index)
    {
        // The index is not range-checked, so a saved index beyond the list throws.
        int selectedFps = fpsOptions[index];

        // В режиме без лимита включаем VSync, иначе отключаем его
        QualitySettings.vSyncCount = selectedFps == 0 ? 1 : 0;
        Application.targetFrameRate = selectedFps == 0 ? -1 : selectedFps; // -1 = Uncapped

        PlayerPrefs.SetInt("FpsIndex", index);
        PlayerPrefs.Save();
    }

    // === 4. ЛОГИКА ОБВЯЗКИ ПОЛЗУНКОВ ГРОМКОСТИ ===
    // ЭТУ ФУНКЦИЮ ВЫ ПРИВЯЗЫВАЕТЕ В ИНСПЕКТОРЕ В СОБЫТИИ "On Value Changed" ДЛЯ СЛАЙДЕРА МУЗЫКИ
    public void SetMusicVolume(float volume)
    {
        // Логарифмическая формула уровня децибелов AudioMixer (-80 до 0 дБ)
        float dbValue = Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1.0f)) * 20f;

        // Напрямую управляем микшером через Unity AudioMixer
        audioMixer.SetFloat(musicVolumeParameter, dbValue);

        // Stores the linear slider value, not decibels, so it can be put back on the slider as is.
        PlayerPrefs.SetFloat("MusicVolume", volume);
        PlayerPrefs.Save();
    }

    // ЭТУ ФУНКЦИЮ ВЫ ПРИВЯЗЫВАЕТЕ В ИНСПЕКТОРЕ В СОБЫТИИ "On Value Changed" ДЛЯ СЛАЙДЕРА ЭФФЕКТОВ
    public void SetSFXVolume(float volume)
    {
        // Логарифмическая формула уровня децибелов AudioMixer (-80 до 0 дБ)
        float dbValue = Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1.0f)) * 20f;

        // Напрямую управляем микшером через Unity AudioMixer
        audioMixer.SetFloat(sfxVolumeParameter, dbValue);

        PlayerPrefs.SetFloat("SFXVolume", volume);
        PlayerPrefs.Save();
    }

    // === ФУНКЦИЯ ПРИМЕНЕНИЯ И ЗАГРУЗКИ НАЧАЛЬНЫХ НАСТРОЕК ИЗ ПАМЯТИ ===
    private void LoadSettings()
    {
        // 1. Восстановление экрана
        bool isFullscreen = PlayerPrefs.GetInt("Fullscreen", Screen.fullScreen ? 1 : 0) == 1;
        // Reapplying saves the value again and syncs the toggle without raising its event.
        SetFullscreen(isFullscreen);

        // 2. Восстановление FPS
        int fpsIndex = PlayerPrefs.GetInt("FpsIndex", 1);
        SetFpsLimit(fpsIndex);

        // 3. Восстановление и мгновенное применение громкости без генерации ложного события
        float musicVol = PlayerPrefs.GetFloat("MusicVolume", 0.75f);
        // Volume is applied to the mixer directly, then the slider is moved without raising its
        // event, so the value is not applied twice.
        SetMusicVolume(musicVol);
        if (musicSlider != null)
        {
            musicSlider.SetValueWithoutNotify(musicVol);
        }

        float sfxVol = PlayerPrefs.GetFloat("SFXVolume", 0.75f);
        SetSFXVolume(sfxVol);
        if (sfxSlider != null)
        {
            sfxSlider.SetValueWithoutNotify(sfxVol);
        }
    }
}
